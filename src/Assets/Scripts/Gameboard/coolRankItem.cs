using System;
using UnityEngine;
using RalbeTia;
using RalbeTia.Models;

// One friend in the invite list of the mist race (RankBarLogic, menu "InviteFriendMenu"): face, name, level and
// charm, the mark of a close friend (a mist race together in the last 3 days); btnInvite hands the friend on.
public class coolRankItem : SparkBehaviour
{
    public UI2DSprite imgHead;
    public UILabel txtName;
    public UILabel txtLevel;
    public UILabel txtCharm;
    public GameObject bestFriendTag;
    public GameObject btnInvite;

    public Action<FriendRelation> InvitedFriend;

    FriendData _friendData;

    void Start()
    {
        UIEventListener.Get(btnInvite).onClick = OnInviteClick;
    }

    public void setItemInfo(FriendData friendData, bool isBestFriend)
    {
        _friendData = friendData;
        imgHead.sprite2D = ((int)friendData.id).GetPlayerFace();
        txtName.text = friendData.name;
        txtLevel.text = "Lv." + (friendData.level + 1);
        txtCharm.text = friendData.charm.ToString();
        bestFriendTag.SetActive(isBestFriend);
    }

    void OnInviteClick(GameObject btn)
    {
        if (InvitedFriend != null)
        {
            InvitedFriend(_friendData.id.GetFriendRelation());
        }
    }
}
