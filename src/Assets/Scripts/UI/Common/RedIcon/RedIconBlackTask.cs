/*
 * Mirrors the black-task manager's completion flag onto Tip, once at Start and again on each
 * black-task change notification.
 */
using UnityEngine;

public class RedIconBlackTask : MonoBehaviour {
    public GameObject Tip;

    // Use this for initialization
    void Start()
    {
        ShowIcon();
        SparkNotification.Instance.AddListener(this, BlackTaskManager.EVT_BLACK_TASK_CHANGE);
    }

    void ShowIcon()
    {
        bool isTaskcomplete = SparkSingleton<BlackTaskManager>.Instance.IsTaskComplete;

        // If Tip is missing, the flag is simply ignored.
        if (Tip != null)
        {
            Tip.SetActive(isTaskcomplete);
        }
    }

    public void OnBlackTaskChange(SparkEvent e)
    {
        ShowIcon();
    }
}
