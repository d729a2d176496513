/*
 * Adds one to the counter for each propMorph1.EVENT_CAST_MORPH event.
 */
using RalbeTia.Models;

// task id: 502
// 使用成功1次
public class DailyTask9 : DailyTaskBase
{
    void Start()
    {
        SparkNotification.Instance.AddListener (this, propMorph1.EVENT_CAST_MORPH);
    }

    public void onCastMorph()
    {
        this.increaseStatusValue ();
    }
}
