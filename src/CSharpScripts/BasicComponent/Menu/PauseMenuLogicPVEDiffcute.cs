/// <summary>
/// 困难关暂停菜单
/// </summary>

using UnityEngine;
using Spark;
using RalbeTia.GameConfig;

/// <summary>
/// Hard-mode pause menu that keeps the PVE pause behaviour (time freeze, mask sizing, resume,
/// restart and quit) and adds a panel showing the progress of each stage task.
/// </summary>
public class PauseMenuLogicPVEDiffcute : PauseMenuLogicPVE
{

    /// <summary>
    /// 0 下面依次为每个子任务的 GameObject 数组
    ///
    /// </summary>
    public Transform[] taskList;
    /// <summary>
    /// Set in onStart before InitPauseMen reads its taskArray.
    /// </summary>
    private PevDiffcuteModeTask pevDiffcuteModeTask;

    public override void onStart()
    {
        base.onStart();
        // base.onStart runs first, so time is frozen and the mask collider is sized. The task
        // component must be found before InitPauseMen runs, because that method reads its
        // taskArray.
        pevDiffcuteModeTask = GameObject.FindObjectOfType<PevDiffcuteModeTask>();
        InitPauseMen(); 
    }
    /// <summary>
    /// 初始化暂挂菜单viwe
    /// </summary>
    public void InitPauseMen()
    {
        // Rows and tasks are paired by index. On a count mismatch, say 3 rows and 2 tasks, nothing
        // is filled and every row keeps its prefab state.
        if (taskList.Length == pevDiffcuteModeTask.taskArray.Length)
        {
            for (int i = 0; i < taskList.Length; i++)
            {
                // The quest entry, keyed by the task id as text, supplies the icon name (ani) and
                // the description text (display).
                OneQuest quest = Quest4stage.Instance[pevDiffcuteModeTask.taskArray[i].id.ToString()];
                // 达成
                if (pevDiffcuteModeTask.taskArray[i].isMeet)
                {
                    // A met task shows Finish and the lit star with white text. The continue skips
                    // the relation checks below, so a met task is never drawn as lost.
                    taskList[i].FindChild("Lose").gameObject.SetActive(false);
                    taskList[i].FindChild("Finish").gameObject.SetActive(true);
                    taskList[i].FindChild("btnBg/imgStar").gameObject.SetActive(true);
                    taskList[i].FindChild("btnBg/imgStar2").gameObject.SetActive(false);
                    // Progress reads current over initial value; for example, currentValue 2 and
                    // intiValue 5 give "2/5".
                    taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().text = pevDiffcuteModeTask.taskArray[i].currentValue + "/" + pevDiffcuteModeTask.taskArray[i].intiValue;
                    // Every branch sets the colors, so a row's look depends only on the current
                    // task state.
                    taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().color = Color.white;
                    taskList[i].FindChild("Describe").GetComponent<UILabel>().text = Quest4stage.Instance[pevDiffcuteModeTask.taskArray[i].id.ToString()].display;
                    taskList[i].FindChild("Describe").GetComponent<UILabel>().color = Color.white;
                    taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(quest.ani);
                    taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().color = Color.white;
                    continue;
                }
                // 截至
                if (pevDiffcuteModeTask.taskArray[i].taskRelation == 5)
                {
                    // 没达成
                    if (pevDiffcuteModeTask.taskArray[i].currentValue <= pevDiffcuteModeTask.taskArray[i].intiValue)
                    {
                        // For relation 5, intiValue acts as an upper limit. With currentValue 3
                        // against 5, the check 3 <= 5 passes, so the task is still open: no Lose
                        // or Finish mark, and the unlit star.
                        taskList[i].FindChild("Lose").gameObject.SetActive(false);
                        taskList[i].FindChild("Finish").gameObject.SetActive(false);
                        taskList[i].FindChild("btnBg/imgStar").gameObject.SetActive(false);
                        taskList[i].FindChild("btnBg/imgStar2").gameObject.SetActive(true);
                        taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().text = pevDiffcuteModeTask.taskArray[i].currentValue + "/" + pevDiffcuteModeTask.taskArray[i].intiValue;
                        taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().color = Color.white;
                        taskList[i].FindChild("Describe").GetComponent<UILabel>().text = Quest4stage.Instance[pevDiffcuteModeTask.taskArray[i].id.ToString()].display;
                        taskList[i].FindChild("Describe").GetComponent<UILabel>().color = Color.white;
                        taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(quest.ani);
                        taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().color = Color.white;
                    }
                    else
                    {
                        // Once currentValue passes the limit, for example 6 against 5, Lose is
                        // shown and the label, description and icon turn gray.
                        taskList[i].FindChild("Lose").gameObject.SetActive(true);
                        taskList[i].FindChild("Finish").gameObject.SetActive(false);
                        taskList[i].FindChild("btnBg/imgStar").gameObject.SetActive(false);
                        taskList[i].FindChild("btnBg/imgStar2").gameObject.SetActive(true);
                        taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().text = pevDiffcuteModeTask.taskArray[i].currentValue + "/" + pevDiffcuteModeTask.taskArray[i].intiValue;
                        taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().color = Color.gray;
                        taskList[i].FindChild("Describe").GetComponent<UILabel>().text = Quest4stage.Instance[pevDiffcuteModeTask.taskArray[i].id.ToString()].display;
                        taskList[i].FindChild("Describe").GetComponent<UILabel>().color = Color.gray;
                        taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(quest.ani);
                        taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().color = Color.gray;
                    }
                }
                else
                {
                    // Any other relation that is not yet met is drawn as pending: no Lose or
                    // Finish mark, the unlit star, and white text.
                    taskList[i].FindChild("Lose").gameObject.SetActive(false);
                    taskList[i].FindChild("Finish").gameObject.SetActive(false);
                    taskList[i].FindChild("btnBg/imgStar").gameObject.SetActive(false);
                    taskList[i].FindChild("btnBg/imgStar2").gameObject.SetActive(true);
                    taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().text = pevDiffcuteModeTask.taskArray[i].currentValue + "/" + pevDiffcuteModeTask.taskArray[i].intiValue;
                    taskList[i].FindChild("btnBg/Label").gameObject.GetComponent<UILabel>().color = Color.white;
                    taskList[i].FindChild("Describe").GetComponent<UILabel>().text = Quest4stage.Instance[pevDiffcuteModeTask.taskArray[i].id.ToString()].display;
                    taskList[i].FindChild("Describe").GetComponent<UILabel>().color = Color.white;
                    taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(quest.ani);
                    taskList[i].FindChild("Icon").GetComponent<UI2DSprite>().color = Color.white;
                }
            }
        }
    }
}
