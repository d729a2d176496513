/*
 * Adds no behaviour of its own; everything comes from DailyTask1.
 */
using Spark;
using RalbeTia.Models;

public class GrowthTaskType209 : DailyTask1
{
    public GrowthTaskType209()
    {
    }

}
