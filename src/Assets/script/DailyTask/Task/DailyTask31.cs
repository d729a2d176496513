/*
 * Increments the counter on each equipment-up event, then asks DailyTaskManager to report task
 * status at once.
 */
using RalbeTia.Models;

// task id: 601
// 合成一个碎片
public class DailyTask31 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, EquipmentMenuLogic.EVENT_EQUIP_UP);
    }

    public void onEquipUp(SparkEvent e)
    {
        this.increaseStatusValue ();
        SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus ();
    }
}
