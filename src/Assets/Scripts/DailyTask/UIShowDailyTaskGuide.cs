/*
 * Shows mShowGo only when the user has at least one daily task status; the check runs once, in
 * Start, and is not repeated.
 */
using UnityEngine;
using RalbeTia.Models;

public class UIShowDailyTaskGuide : MonoBehaviour {

    public GameObject mShowGo;
	// Use this for initialization
    void Start()
    {
        ShowIcon();
    }

    void ShowIcon()
    {
        if (UserData.Instance.DailyTaskStatuses.Count > 0)
        {
            mShowGo.SetActive(true);
        }
        else
        {
            mShowGo.SetActive(false);
        }
    }
}
