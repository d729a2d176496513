/*
 * Plays a box-opening animation for a reward. onStart moves the menu up 50 units and starts
 * OpenBox, which shows the rank-th variant of each box art, places the boxes in boxGrid and opens
 * them one second apart. Box[1] is placed only when haveEquip is set, and Box[2] only while
 * CheckLastMist holds. Tapping the mask closes the menu through nextMenu and sets closed for
 * IsEventFinished.
 */
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class MiskResautOpenBox : URMenuBase,IWaitEvent
{

    public GameObject[] rewardbox;
    public GameObject[] rewardboxOpen;
    public GameObject[] equipbox;
    public GameObject[] equipboxopen;

    public GameObject[] Box;

    /// <summary>
    /// Index into all four box-art arrays, so it must be below each array's length.
    /// </summary>
    public int rank;
    public UIGrid boxGrid;

    public GameObject congratulation;

    private bool closed= false;

    public bool haveEquip=false;

    bool canClick = false;

    public override void onStart()
    {
        base.onStart();
        transform.localPosition += new Vector3(0,50f,0);
        StartCoroutine(OpenBox());
    }

    IEnumerator OpenBox() {
        rewardbox[rank].SetActive(true);
        rewardboxOpen[rank].SetActive(true);
        equipbox[rank].SetActive(true);
        equipboxopen[rank].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        
        Box[0].SetActive(true);
        Box[0].setParent(boxGrid.transform);        
        if(haveEquip){
            Box[1].SetActive(true);
            Box[1].setParent(boxGrid.transform);
            boxGrid.repositionNow = true;
        }

        if (CheckLastMist())
        {
            Box[2].SetActive(true);
            Box[2].setParent(boxGrid.transform);
        }

        boxGrid.repositionNow = true;
        Box[0].GetComponent<Animator>().Play("OpenboxMenu");
        yield return new WaitForSeconds(1f);
        Box[1].GetComponent<Animator>().Play("OpenboxMenu");
        yield return new WaitForSeconds(1f);
        Box[2].GetComponent<Animator>().Play("OpenboxMenu");
    }

    /// <summary>
    /// When the extra box was shown, the friend's last_mist is set 36000 seconds (ten hours) ahead,
    /// so CheckLastMist stays false for that friend until then.
    /// </summary>
    void nextMenu()
    {
        if (CheckLastMist())
        {
            FriendRelation friendRelation = UserDataExt.GetFriendRelation(ChampionTaskMenuLogic.Friend.data.id);
            friendRelation.last_mist = ClientTime.Now.toUnixtimestamp() + 36000;
        }
        unpopMe();
        closed = true;
    }


    /// <summary>
    /// True only when a current friend exists and its last_mist time has already passed.
    /// </summary>
    bool CheckLastMist()
    {
        bool canSee = false;
        if (ChampionTaskMenuLogic.Friend != null)
        {
            FriendRelation friendRelation = UserDataExt.GetFriendRelation(ChampionTaskMenuLogic.Friend.data.id);
            if (friendRelation.last_mist < ClientTime.Now.toUnixtimestamp())
            {
                canSee = true;
            }
        }

        return canSee;
    }

    public bool IsEventFinished(object evt)
    {
        return closed;
    }

    override public void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        switch (btn.name)
        {
            case "mask":
                nextMenu();
                break;
        }
    }
}
