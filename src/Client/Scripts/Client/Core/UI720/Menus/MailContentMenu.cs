/*
 * Fills and closes the mail detail popup. Init writes the recipient, sender and body, and builds a
 * rank reward sentence for rank mails. It also clones one reward cell per item with a positive
 * amount. Confirming sets a flag before closing, so unpopMe keeps the mail list open and then runs
 * the caller's callback. Closing any other way also closes the mail list menus.
 */
using System;
using System.Collections.Generic;
using Spark;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class MailContentMenu : URMenuBase
{
    public UILabel txtHead;
    public UILabel txtRecipients;
    public UILabel txtAddresser;
    public UILabel txtDescribe;
    public UIGrid Grid;
    public GameObject btnReward;
    public UIButton btnConfirm;


    /// <summary>
    /// 设置Rank提示文本带特殊字体显示时的HTML样式
    /// </summary>
    public string RankNameColor;

    private Action _callBack;
    private bool _isBtnConfirmClicked;

    /// <summary>
    /// Rank group names, indexed by the first field of a rank mail's description.
    /// </summary>
    static List<string> _groupName = new List<string> { 
        "新手",
        "青铜", 
        "白银", 
        "黄金", 
        "白金", 
        "钻石", 
        "王者"};

    public void Init(MailItemData data, Action callBack)
    {
        // The flag is cleared on every Init, so only a confirm click on this mail keeps the mail
        // list open.
        _isBtnConfirmClicked = false;
        _callBack = callBack;
        txtRecipients.text = "亲爱的" + UserData.Instance.name + "：";
        txtAddresser.text = data.userName;
        try
        {
            //这里默认的范围是9999以下都是排位赛的奖励
            if (data.mailId < 10000)
            {
                switch (data.type)
                {
                    // A rank mail body is four comma-separated fields: group index, group reward,
                    // server rank and rank reward. For example "3,5,-1,0" yields only the group
                    // sentence, with _groupName[3] and 5.
                    case (int)MailSpecialReward.Rank:
                        {
                            try
                            {
                                
                                string HeadColor = RankNameColor;
                                string DesColor = "[1c2b6d]";
                                var words = data.desc.Split(',');
                                string s1 = DesColor + "您排位赛达到[-]{2}{0}[-]" + DesColor + "段位，获得段位奖励[-]{2}{1}徽章[-]" + DesColor + "。[-]";
                                string s2 = DesColor + "您全服排名达到第[-]{2}{0}名[-]" + DesColor + "，获得排名奖励[-]{2}{1}徽章[-]" + DesColor + "。[-]";
                                string s3 = string.Empty;
                                //-1标识无段位或排名信息
                                if (words[0] != "-1" && words[1] != "0")
                                {
                                    // In the templates, {0} and {1} are the values and {2} is the
                                    // RankNameColor prefix.
                                    s3 += String.Format(s1, _groupName[int.Parse(words[0])], words[1], HeadColor);
                                }
                                if (words[2] != "-1" && words[3] != "0")
                                {
                                    s3 += String.Format(s2, words[2], words[3], HeadColor);
                                }
                                txtDescribe.text = DesColor + "截止今日21：00，您在排位赛中的表现让人赞叹不已。[-]" + s3;
                            }
                            catch (Exception ee)
                            {

                                // A bad field or group index is logged here and the body text is
                                // left as it was.
                                Debug.LogError(ee.StackTrace);
                            }
                            
                            break;
                        }
                    default:
                        txtDescribe.text = data.desc;
                        break;
                }

            }
            else
            {
                txtDescribe.text = data.desc;
            }

        }
        catch (Exception e)
        {
            Debug.LogError(e.StackTrace);
            // Fallback body text when filling the description fails.
            txtDescribe.text = "祝你一帆风顺，请继续加油";
        }

        // Each item with a positive amount gets a clone of btnReward; rewardNum and itemId are
        // read at the same index as itemIcon, so they need at least as many entries.
        for (int i = 0; i < data.itemIcon.Count; i++)
        {
            if (data.rewardNum[i] > 0)
            {
                GameObject go = btnReward.Clone();
                if (data.itemIcon[i] == null)
                {
                    // Items without a sprite get their icon prefab placed under the first child,
                    // and the clone's own sprite is disabled.
                    ItemConfig.Instance.GetItemIconPrefab(data.itemId[i].ToString()).setParent(go.transform.GetChild(0).transform, 1f);
                    go.GetComponent<UI2DSprite>().enabled = false;
                }
                else
                {
                    go.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = data.itemIcon[i];
                }
                go.transform.GetChild(1).GetComponent<UILabel>().text = data.rewardNum[i].ToString();
                go.SetActive(true);
                Grid.AddChild(go.transform);
                go.transform.localScale = Vector3.one;
            }
        }
        // Five or fewer items turn off dragging whenever the grid fits its view.
        if (data.itemIcon.Count <= 5)
        {
            Grid.transform.parent.GetComponent<UIScrollView>().disableDragIfFits = true;
        }

        Grid.repositionNow = true;
        // The handler is added only while onClick is empty, so calling Init again does not stack
        // handlers.
        if (btnConfirm.onClick.Count == 0)
        {
            EventDelegate.Add(btnConfirm.onClick, OnBtnConfirmClicked);
        }
    }

    public void OnBtnConfirmClicked()
    {
        // Set before unpopMe so the override leaves the mail list menus open.
        _isBtnConfirmClicked = true;
        unpopMe();
        if (_callBack != null)
        {
            _callBack();
        }
    }

    public override void unpopMe()
    {
        // When the popup is closed without confirming, the mail list menus are closed along with
        // it.
        if (!_isBtnConfirmClicked)
        {
            UIManager.Instance.unpopMenu<MailMenu>();
            UIManager.Instance.unpopMenu<MailMenuLogic>();
        }
        base.unpopMe();
    }

}
