/*
 * Fills one row of the ranking list from either a FriendData or a PVPGroupPlayerInfo, and the Init
 * overload used decides how clicks behave. Levels are shown one above the stored value, so a
 * stored 9 displays "Lv.10". Clicking the row opens the own-player menu for the current user or
 * the other-player menu for anyone else. After a heart is sent, the BtnAddFriend button stays
 * grayed until the start of the next day by ClientTime, and a coroutine colours it again then.
 */
using System.Collections;
using RalbeTia.Models;
using System;
using UnityEngine;

public class UltimateGameRankItemLogic : URMenuBase
{
    public UI2DSprite ImgHead;
    public UI2DSprite ImgRankIcon;
    public UI2DSprite ImgRankName;
    public UI2DSprite ImgRole;
    public UI2DSprite ImgPet;
    public UI2DSprite BgPet;
    public UILabel LabelSelf;
    public UILabel TxtName;
    public UILabel TxtLv;
    public UILabel TxtMoney;
    public UILabel TxtRoleLv;
    public UILabel TxtPetLv;
    public UIButton BtnAddFriend;
    private FriendData _friendData;
    private PVPGroupPlayerInfo _pvpGroupPlayerInfo;
    private Action<string> _btnClickedAction;

    /// <summary>
    /// A missing pet hides the pet sprite, its background and the pet level. For other users, the
    /// button is grayed when the relation's last_send Unix timestamp is later than now.
    /// </summary>
    public void Init(FriendData friendData, Action<string> callback)
    {
        _friendData = friendData;
        _btnClickedAction = callback;
        TxtName.text = friendData.name;
        TxtLv.text = "Lv." + (friendData.level + 1);
        TxtMoney.text = friendData.pvpGoldTotal.ToString();
        TxtRoleLv.text = "Lv." + (friendData.hero.level + 1);
        if (friendData.pet == null)
        {
            ImgPet.gameObject.SetActive(false);
            BgPet.gameObject.SetActive(false);
            TxtPetLv.gameObject.SetActive(false);
        }
        else
        {
            TxtPetLv.text = "Lv." + (friendData.pet.level + 1);
        }

        if (friendData.id == UserData.Instance.id)
        {
            BtnAddFriend.gameObject.SetActive(false);
        }
        else
        {
            FriendRelation friendRelation = UserDataExt.GetFriendRelation(_friendData.id);
            if (friendRelation.last_send >
                ClientTime.Now.toUnixtimestamp())
            {
                BtnAddFriend.gameObject.BeGray(false);
            }
        }
    }

    /// <summary>
    /// When no pet config is found for petCfg, the pet parts are hidden. For other users, the
    /// button is hidden when a relation exists with relation 1, and shown otherwise, including when
    /// no relation is found. _friendData stays unset on this path, so OnItemClicked takes its
    /// group-info branch.
    /// </summary>
    public void Init(PVPGroupPlayerInfo info)
    {
        _pvpGroupPlayerInfo = info;
        TxtName.text = info.name;
        TxtLv.text = "Lv." + (info.level + 1);
        TxtMoney.text = info.pvpGoldTotal.ToString();
        TxtRoleLv.text = "Lv." + (info.heroLv + 1);
        if (PetConfigData.Instance.GetOnePetSpecData(info.petCfg) == null)
        {
            ImgPet.gameObject.SetActive(false);
            BgPet.gameObject.SetActive(false);
            TxtPetLv.gameObject.SetActive(false);
        }
        else
        {
            TxtPetLv.text = "Lv." + (info.petLv + 1);
        }

        if (info.id == UserData.Instance.id)
        {
            BtnAddFriend.gameObject.SetActive(false);
        }
        else
        {
            FriendRelation friendRelation = UserDataExt.GetFriendRelation(_pvpGroupPlayerInfo.id);
            if (friendRelation != null && friendRelation.relation == 1)
            { 
                BtnAddFriend.gameObject.SetActive(false);
            }
            else
            {
                BtnAddFriend.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// "btnAddFriend" is matched but does nothing. Any name not listed, including the row itself,
    /// opens the player info menu.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnSendHp":
                BtnSendHpClick();
                break;
            case "btnAddFriend":
                break;
            default:
                OnItemClicked();
                break;
        }
    }

    /// <summary>
    /// Reads _friendData.id, so it needs a row set up through the FriendData overload. On success,
    /// it grays the button, moves last_send to the start of the next day, starts the re-enable
    /// coroutine and posts the sent-hp event.
    /// </summary>
    void BtnSendHpClick()
    {
        StartCoroutine(URTCPClient.Instance.sendHeart(_friendData.id, (suc, result) => {
            if (result.Success)
            {
                BtnAddFriend.gameObject.BeGray(false);
                FriendRelation friendRelation = UserDataExt.GetFriendRelation(_friendData.id);
                // For example, a send at 15:20 sets last_send to 00:00 of the following day,
                // stored as a Unix timestamp.
                friendRelation.last_send = ClientTime.Now.AddDays(1).Date.toUnixtimestamp();
                StartCoroutine(NextSendHeartTime(friendRelation.last_send));
                this.PostEvent(FriendRankItem.EVENT_SENT_HP, FriendRankItem.EVENT_SENT_HP, 1);
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
            }
        }));
    }

    /// <summary>
    /// Polls until the Unix time reaches nextTime, then colours the button again. Each wait is the
    /// current millisecond as a fraction of a second, so it lies between 0 and 0.999 s; at
    /// millisecond 250 it waits 0.25 s.
    /// </summary>
    IEnumerator NextSendHeartTime(int nextTime)
    {
        while (ClientTime.Now.toUnixtimestamp() < nextTime)
        {
            yield return new WaitForSeconds((float)(ClientTime.Now.Millisecond % 1000) / 1000);
        }
        BtnAddFriend.gameObject.BeColours();
    }

    /// <summary>
    /// A non-null _friendData selects the friend branch; otherwise _pvpGroupPlayerInfo is used.
    /// Only the friend branch wires OnBtnClicked into the other-player menu.
    /// </summary>
    public void OnItemClicked()
    {
        if (_friendData != null)
        {
            if (_friendData.id == UserData.Instance.id)
            {
                PlayerInfomationLogic playerInfo = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu");
                playerInfo.InitSelf();
            }
            else
            {
                PlayerInfomationLogic playerInfo = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu2");
                playerInfo.BtnClickedAction = OnBtnClicked;
                playerInfo.InitFriend(UserDataExt.GetFriendRelation(_friendData.id), null);
            }
        }
        else
        {
            if (_pvpGroupPlayerInfo.id == UserData.Instance.id)
            {
                PlayerInfomationLogic playerInfo = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu");
                playerInfo.InitSelf();
            }
            else
            {
                PlayerInfomationLogic playerInfo = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu2");
                playerInfo.InitFriend(null,_pvpGroupPlayerInfo);
            }
        }
    }

    /// <summary>
    /// A "SendHp" action from the player menu repeats the local gray-and-cooldown steps of
    /// BtnSendHpClick, but without the network call or the event. Every action name is then passed
    /// to the callback given at Init, if there is one.
    /// </summary>
    void OnBtnClicked(string actionName)
    {
        if (actionName == "SendHp")
        {
            BtnAddFriend.gameObject.BeGray(false);
            FriendRelation friendRelation = UserDataExt.GetFriendRelation(_friendData.id);
            friendRelation.last_send = ClientTime.Now.AddDays(1).Date.toUnixtimestamp();
            StartCoroutine(NextSendHeartTime(friendRelation.last_send));
        }
        if(_btnClickedAction != null)
        {
            _btnClickedAction(actionName);
        }
    }
}
