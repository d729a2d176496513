/*
 * Fills one task row from a task id and a required count, and toggles the complete marker.
 * Elements 0 and 2 of taskInfo are read before the try block, so a list shorter than three throws
 * to the caller. Any failure during lookup or formatting is swallowed and leaves the row partly
 * filled.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using System.Collections.Generic;
using Spark;
using RalbeTia.Models;

public class UIShowTaskInfo :SparkBehaviour {

    public UI2DSprite taskIcon;
    public UILabel taskDes;
    public Transform complete; 
    public Transform notComplete;
    public UILabel taskTitle;
    public UIShowRewardItem reward;

    public void ShowTask(List<int> taskInfo,bool isComplete)
    {
        int taskId = taskInfo[0];
        int taskRequire = taskInfo[2];

        try
        {
            var taskDataInfo = Quest4stage.Instance[taskId.ToString()];

            //显示icon图片
            taskIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(taskDataInfo.ani);
            
            //显示任务标题
            taskTitle.text = taskDataInfo.display + "：";
            //显示任务描述
            taskDes.text = string.Format(taskDataInfo.description,taskRequire);

            if (isComplete)
            { 
                complete.gameObject.SetActive(true);
            }
            else
            {
                complete.gameObject.SetActive(false);
            }
        }
        catch
        {
 
        }
    }
}
