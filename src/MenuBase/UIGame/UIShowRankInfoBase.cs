/*
 * Shared row behaviour for the PVP result boards: Init looks up the player's battle result, keeps
 * it for the detail and add-friend buttons, draws the rank through the overridable ShowRank, and
 * fills in the avatar, name, self marker and buttons. The three subclasses in this document call
 * it first and then fetch the same result again for their own fields.
 */
using UnityEngine;
using System;
using RalbeTia.Models;
using RalbeTia.Utils;

public class UIShowRankInfoBase : SparkBehaviour {

    public Sprite[] m_RankImg;

    /// <summary>
    /// 排名图标
    /// </summary>
    public UI2DSprite m_RankIcon;

    /// <summary>
    /// 排名Text
    /// </summary>
    public UILabel m_RankTxt;

    /// <summary>
    /// 用户头像
    /// </summary>
    public UI2DSprite m_playerIcon;

    /// <summary>
    /// 用户名
    /// </summary>
    public UILabel m_playerName;

    public GameObject m_mySelf;

    public UIButton m_btnDetail;

    public UIButton m_btnAddFriend;

    /// <summary>
    /// Set only by Init; both button handlers return early while it is null.
    /// </summary>
    PVPBattleResult result;

    public void OnBtnDetailClick()
    {
        if (result == null) { return; }
        PVPRankInfoDetailMenu dialog = SparkSingleton<UIManager>.Instance.popMenu<PVPRankInfoDetailMenu>("PVPRankDetailMenu", true);

        dialog.Init(result.accountInfo);
    }

    public void OnBtnAddFriendClick()
    {
        if (result == null) { return; }
        // On success the server's message is shown if it has one, otherwise a fixed sent notice;
        // on failure the message is shown only when a response came back.
        StartCoroutine(URTCPClient.Instance.addFriend(result.accountInfo.id, (suc, re) =>
        {
            if (suc)
            {
                if (re != null && !string.IsNullOrEmpty(re.Message))
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu(re.Message);
                }
                else
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu("好友申请已发送");
                }
                return;
            }
            if (re != null)
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(re.Message);
            }
        }));
    }

    public virtual void Init(int userId, RankPVPResult rReward, BountyPVPResult bReward)
    {
        result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById(userId);

        if (result == null) {
            return;
        }

        ShowRank(result);


        // Range with int bounds excludes the upper bound, so other players get a random face from
        // 0 to 8, while the local user always gets face 0.
        int iconIndex = UnityEngine.Random.Range(0, 9);

        m_playerIcon.sprite2D = result.accountInfo.id  == UserData.Instance.id ? SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon("0"): SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(iconIndex.ToString());
       
        m_playerName.text = result.accountInfo.name;
        m_playerName.effectStyle = UILabel.Effect.None;

        m_mySelf.SetActive(result.accountInfo.id == UserData.Instance.id);

        EventDelegate.Add(m_btnDetail.onClick, OnBtnDetailClick);
        if (result.accountInfo.isAI)
        {
            m_btnAddFriend.gameObject.SetActive(false);
        }
        else
        {
            // The add-friend button is hidden for AI players and for the local user's own row.
            m_btnAddFriend.gameObject.SetActive(result.accountInfo.id != UserData.Instance.id ? true : false);
            EventDelegate.Add(m_btnAddFriend.onClick, OnBtnAddFriendClick);
        }
    }

    protected virtual void ShowRank(PVPBattleResult result)
    {
        if (result.isFinished)
        {
            // Only place 0 has a medal sprite here; place 2 shows the text "3", and unfinished
            // players show neither.
            if (result.rank < 1)
            {
                m_RankIcon.gameObject.SetActive(true);
                m_RankTxt.gameObject.SetActive(false);
                m_RankIcon.sprite2D = m_RankImg[result.rank];
            }
            else
            {
                m_RankIcon.gameObject.SetActive(false);
                m_RankTxt.gameObject.SetActive(true);
                m_RankTxt.text = (result.rank + 1).ToString();
            }
        }
        else
        {
            m_RankIcon.gameObject.SetActive(false);
            m_RankTxt.gameObject.SetActive(false);
        }
    }
}
