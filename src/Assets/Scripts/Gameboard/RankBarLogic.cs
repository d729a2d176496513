/*
 * Builds a two-section friend ranking list. SceenCoolRank takes the player's friend list, leaves
 * out the player, and splits it into friends whose last_mist timestamp is within three days and
 * everyone else, sorting each section by charm from high to low. setCollRank then clones one
 * coolRankItem row per friend into the grid. onStart runs the build, and any button click closes
 * the menu. A row's invite closes the menu and passes the FriendRelation to callBackInvited, which
 * is called without a null check, so it must be assigned beforehand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia;
using RalbeTia.Models;
public class RankBarLogic : URMenuBase {
    public GameObject invitedFriendPrefarb;
    public UIScrollTargetPos uiscrollTarget;
    public UIGrid rankGrid;
    public Action<FriendRelation> callBackInvited;
    public override void onStart()
    {
        base.onStart();  
        setCollRank();
    }
    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        unpopMe();       
    }
    public void setCollRank()
    {
        // Outer index 0 holds recently active friends and index 1 the rest, so the rows come out
        // as section 0 followed by section 1.
        List<List<FriendData>> existFiendList = SceenCoolRank();
        for (int i = 0; i < existFiendList.Count; i++)
        {
            for (int j = 0; j < existFiendList[i].Count; j++)
            {
                GameObject item = invitedFriendPrefarb.Clone();
                coolRankItem rank = item.GetComponent<coolRankItem>();
                // The second argument is true only for rows from the recently active section.
                rank.setItemInfo(existFiendList[i][j],i == 0);
                // Every row's invite action is routed through willInvitedFriend, so each invite
                // closes this menu first.
                rank.InvitedFriend = willInvitedFriend;
                item.setParent(rankGrid.transform);
                
            }
            
        }
        // Scrolls back to the start and then asks the grid to lay out the newly parented rows on
        // its next reposition.
        uiscrollTarget.ScrollerTargetPos(0);
        rankGrid.repositionNow = true;
    }
    void willInvitedFriend(FriendRelation ss)
    {
        unpopMe();
        callBackInvited(ss);
    }

    private bool checkBestFriend(FriendData _fd)
    {
        FriendRelation friendRelation = _fd.id.GetFriendRelation();

        int lastTime = friendRelation.last_mist;

        // 3 * 24 * 3600 = 259200 seconds. A friend last seen 200000 seconds ago counts as close,
        // and exactly 259200 seconds still counts.
        if (ClientTime.Now.toUnixtimestamp() - lastTime <= 3 * 24 * 3600 )
        {
            return true;
        }

        return false;
    }

    private List<List<FriendData>> SceenCoolRank()
    {
        if (PlayerRankManager.Instance.friendList == null || PlayerRankManager.Instance.friendList.Count == 0)
        {
            // With no friends the outer list is empty, so setCollRank adds no rows.
            return new List <List<FriendData>>();
        }

        List<List<FriendData>> result = new List<List<FriendData>>();
        List<FriendData> closeFriend = new List<FriendData>();
        List<FriendData> moreList = new List<FriendData>();
        for (int i = 0; i < PlayerRankManager.Instance.friendList.Count; i++)
        {
            if (PlayerRankManager.Instance.friendList[i].id != UserData.Instance.id)  //把自己排除在排行榜之外
            {
                bool isBestFriend = checkBestFriend(PlayerRankManager.Instance.friendList[i]);
                if (isBestFriend)
                {
                    closeFriend.Add(PlayerRankManager.Instance.friendList[i]);
                }
                else
                {
                    moreList.Add(PlayerRankManager.Instance.friendList[i]);
                }
            }
        }

        //冒泡排序获得1级排行榜好友
        for ( int j = closeFriend.Count; j > 0; j--)
        {
            // Each pass bubbles the lowest charm toward the end. The strict < leaves friends with
            // equal charm in their original order.
            for (int k = 0; k < j - 1; k++)
            {
                if (closeFriend[k].charm < closeFriend[k + 1].charm)
                {
                    FriendData _tempFriendData =  closeFriend[k];
                    closeFriend[k] = closeFriend[k + 1];
                    closeFriend[k + 1] = _tempFriendData;
                }
            }
        }
        // This section is added even when empty, so the result always has two entries when any
        // friend exists.
        result.Add(closeFriend);
        //冒泡排序获得2级排行榜好友
        for (int j = moreList.Count; j > 0; j--)
        {
            for (int k = 0; k < j - 1; k++)
            {
                if (moreList[k].charm < moreList[k + 1].charm)
                {
                    FriendData _tempFriendData = moreList[k];
                    moreList[k] = moreList[k + 1];
                    moreList[k + 1] = _tempFriendData;
                }
            }
        }
        result.Add(moreList);
        return result;
    }
}
