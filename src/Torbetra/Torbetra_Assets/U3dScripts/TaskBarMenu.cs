/*
 * Drives in-level task bars: TaskBarMenu adds one TaskBarLogicBase to each task bar transform,
 * wires in shared start and target positions and child widgets found by name, and hooks the bar to
 * the matching extra condition in PVELevelConfig. Each bar slides between the start and target
 * heights with tweens. It updates a "current/target" label from either pushed condition values or
 * its own counter, and shows reach or fail visuals once the target is hit. TaskCompleteMenu
 * separately plays short get-task and complete animations that hide after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;
using RalbeTia.GameConfig;
using URProtoData;
using Pd;
using URNetwork;
using UnityEngine.SceneManagement;
using URProtoDataSerializer;
using Notifications;
using URotate;


public class TaskBarLogicBase : SparkBehaviour
{
    public Transform startPos;
    public Transform targetPos;
    public bool IsMeet;

    public Transform failTrig;
    public Transform reachTrig;
    public Transform fail;
    public Transform reach;
    public UILabel desp;
    public UILabel value;

    public int initValue;
    public int taskId;
    /// <summary>
    /// Local tally used only by OnReachToSuccess and OnReachToFail; OnConditionValueChange shows
    /// the pushed value and leaves this untouched.
    /// </summary>
    protected int count;



    private void Start()
    {


        // Reads taskId and initValue, which InitOneTask fills right after AddComponent and so
        // before Start runs. The label starts at 0 even when IsMeet is set.
        desp.text = Quest4stage.Instance[taskId.ToString()].display;
        value.text = "0/" + initValue.ToString();

        // A task already met at setup shows its reach marker at once.
        if (IsMeet && reach != null)
            reach.gameObject.SetActive(true);
        // The default onStart passes -1, so the bar slides in and stays.
        onStart();
    }

    /// <summary>
    /// Only the first of the three extra conditions whose TaskID matches gets the callback,
    /// replacing any callback it had. With no match, the bar changes only through the OnReachTo
    /// calls.
    /// </summary>
    public void RegisterOnValueChange()
    {
        if (PVELevelConfig.Instance.ExtraCondition1.TaskID == taskId.ToString())
        {
            PVELevelConfig.Instance.ExtraCondition1.OnConditionValueChange = OnConditionValueChange;
        }
        else if (PVELevelConfig.Instance.ExtraCondition2.TaskID == taskId.ToString())
        {
            PVELevelConfig.Instance.ExtraCondition2.OnConditionValueChange = OnConditionValueChange;
        }
        else if (PVELevelConfig.Instance.ExtraCondition3.TaskID == taskId.ToString())
        {
            PVELevelConfig.Instance.ExtraCondition3.OnConditionValueChange = OnConditionValueChange;
        }
    }

    public void OnConditionValueChange(float count)
    {
        // The cast truncates, so 2.9 shows as 2 and a target of 3 is reached only at 3.0 or more.
        int c = (int)count;
        value.text = c.ToString() + "/" + initValue.ToString();
        if (c >= initValue)
        {
            TaskReach();
        }
        else
        {
            TaskReachTrig();
        }
    }

    public virtual void onStart()
    {

        StartCoroutine(FadeIn(-1));
    }

    public virtual void TaskReach()
    {
        StartCoroutine(FadeIn(4));
        if (reach != null)
            reach.gameObject.SetActive(true);
    }

    public virtual void TaskFail()
    {
        StartCoroutine(FadeIn(4));
        if (fail != null)
            fail.gameObject.SetActive(true);
    }

    public virtual void TaskReachTrig()
    {
        StartCoroutine(FadeIn(2));
        if (reachTrig != null)
        {
            StartCoroutine(PlayTrigEffect(reachTrig));
        }
    }

    public virtual void TaskFailTrig()
    {
        StartCoroutine(FadeIn(2));
        
        if (failTrig != null)
            StartCoroutine(PlayTrigEffect(failTrig));
    }

    IEnumerator PlayTrigEffect(Transform holder)
    {
        // Waits as long as the 0.8 s slide-in tween before replaying the effect.
        yield return new WaitForSeconds(0.8f);
        // Turning the object off then on restarts its effect even if it was already active.
        holder.gameObject.SetActive(false);
        holder.gameObject.SetActive(true);
        
    }

    /// <summary>
    /// Keeps the current x and moves y to the target height over 0.8 s. After stayTime seconds it
    /// slides back to the start height. For example, TaskReach passes 4, so the return starts about
    /// 4 s after the slide-in begins; -1 leaves the bar shown.
    /// </summary>
    public virtual IEnumerator FadeIn(float stayTime)
    {
        if (startPos != null && targetPos != null)
        {
            Vector3 endPos = new Vector3(cachedTransform.localPosition.x, targetPos.localPosition.y, 0);
            Vector3 iniPos = new Vector3(cachedTransform.localPosition.x, startPos.localPosition.y, 0);
            TweenPosition.Begin(cachedGameObject, 0.8f, endPos);

            if (stayTime == -1)
            {
                yield break;
            }
            yield return new WaitForSeconds(stayTime);

            TweenPosition.Begin(cachedGameObject, 0.8f, iniPos);
        }
    }

    public virtual void FadeOut()
    {
        if (startPos != null)
        {
            Vector3 iniPos = new Vector3(cachedTransform.localPosition.x, startPos.localPosition.y, 0);
            TweenPosition.Begin(cachedGameObject, 0.8f, iniPos);
        }
    }

    public virtual void OnReachToSuccess()
    {
        // Each call counts one event. With initValue 3, the first two calls give "1/3" and "2/3"
        // with the trig effect, and the third gives "3/3" and calls TaskReach.
        count++;
        value.text = count.ToString() + "/" + initValue.ToString();
        if (count >= initValue)
        {
            TaskReach();
        }
        else
        {
            TaskReachTrig();
        }
    }

    public virtual void OnReachToFail()
    {
        // Uses the same counter as OnReachToSuccess, so success and fail calls add together.
        count++;
        value.text = count.ToString() + "/" + initValue.ToString();
        if (count >= initValue)
        {
            TaskFail();
        }
        else
        {
            TaskFailTrig();
        }
    }


}

public class TaskBarMenu : URMenuBase
{
    public Transform StartPos;
    public Transform TargetPos;

    public Transform[] taskBar;

    public override void onStart()
    {
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
        CheckPos();
    }

    public void onPlayerTriggerStart()
    {
        // Each notification schedules ActiveTaskGuide by name, 2 s later.
        Invoke("ActiveTaskGuide", 2f);
    }

    void CheckPos()
    {
        // Sets the x offset for the menu: 32 in joystick mode, otherwise -60.
        if (UserConfig.Instance.ControlMode == EControlMode.EJoyStick)
        {
            gameObject.transform.localPosition = new Vector3(32, 0, 0);
        }
        else
        {
            gameObject.transform.localPosition = new Vector3(-60, 0, 0);
        }
    }

    struct Task
    {
        public int id;
        public int intiValue;
        public bool isMeet;
    }
    /// <summary>
    /// ids, values and initMeet are parallel lists indexed up to ids.Count. Special tasks come
    /// first in their given order, then the rest. For example, ids [101,106,102] become
    /// 106,101,102. Bar i takes the i-th task, so the lists need at least taskBar.Length entries.
    /// </summary>
    public void InitTask(List<int> ids, List<int> values, List<bool> initMeet)
    {
        List<Task> lsSpecialTasks=new List<Task>();
        List<Task> taskList = new List<Task>();
        for (int i = 0; i < ids.Count; i++)
        {
            Task newTask;
            newTask.intiValue = values[i];
            newTask.id= ids[i];
            newTask.isMeet = initMeet[i];
            if (IsSpecailTask(ids[i]))
                lsSpecialTasks.Add(newTask);
            else
                taskList.Add(newTask);
        }

        for (int i = 0; i < taskList.Count; i++)
        {
            lsSpecialTasks.Add(taskList[i]);
        }

        for (int i = 0; i < taskBar.Length; i++)
        {
            InitOneTask(taskBar[i], lsSpecialTasks[i].id, lsSpecialTasks[i].intiValue, lsSpecialTasks[i].isMeet);
        }
    }

    void InitOneTask(Transform taskBar, int taskId, int initValue, bool initMeet)
    {


        // Each call adds a new component to the bar.
        TaskBarLogicBase logic = taskBar.gameObject.AddComponent<TaskBarLogicBase>();
        if (logic == null)
        {
            return;
        }
        logic.startPos = StartPos;
        logic.targetPos = TargetPos;
        logic.IsMeet = initMeet;

        // Missing fail, reach or trig children stay null, which the bar's null checks allow. desp
        // and value are used without a check.
        logic.fail = taskBar.Find("fail");
        logic.reach = taskBar.Find("reach");

        logic.failTrig = taskBar.Find("failTrig");
        logic.reachTrig = taskBar.Find("reachTrig");

        logic.desp = taskBar.Find("desp").GetComponent<UILabel>();
        logic.value = taskBar.Find("value").GetComponent<UILabel>();
        logic.initValue = initValue;
        logic.taskId = taskId;
        // The callback is registered before the quest lookup, so a task with no quest entry still
        // gets updates but no icon.
        logic.RegisterOnValueChange();
        var Oneoptions = Quest4stage.Instance[taskId.ToString()];
        if (Oneoptions == null)
            return;

        taskBar.Find("taskIcon").GetComponent<UI2DSprite>().sprite2D = PreLoadManager.Instance.GetTaskIcon(Oneoptions.ani);
    }

   bool IsSpecailTask(int id)
    {
        return id == 100 || id == 106;
    }
}

public class TaskCompleteMenu:URMenuBase
{
    public Animator m_anim;
    public UILabel m_NewTaskDes;
    public void TaskGet(string taskId, int taskVal)
    {
        // An unknown id logs an error and shows nothing.
        OneQuest quest = Quest4stage.Instance[taskId];
        if (quest == null)
        {
            SparkLog.LogError(" No task ID:" + taskId);
            return;
        }
        m_anim.gameObject.SetActive(true);
        // The quest description is used as a format string, with taskVal filling {0}.
        m_NewTaskDes.text = string.Format(quest.description, taskVal);
        m_anim.Play("getTask");
        StartCoroutine(DisAppear());
    }

    public void TaskComplete(string taskId)
    {
        m_anim.gameObject.SetActive(true);
        m_anim.Play("complete");
        StartCoroutine(DisAppear());
    }

    IEnumerator DisAppear()
    {
        // Each call starts its own two-second timer before hiding the animator.
        yield return new WaitForSeconds(2);
        m_anim.gameObject.SetActive(false);
    }
}
