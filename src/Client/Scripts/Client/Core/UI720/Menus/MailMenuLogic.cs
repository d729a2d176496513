/*
 * Data carried by mail entries; MailContentMenu compares type with MailSpecialReward.Rank and
 * reads the item lists.
 */
using System.Collections.Generic;
using Spark;
using UnityEngine;
using RalbeTia.Models;

public enum MailSpecialReward
{
    Rank = 1

}
public class MailItemData
{
    public int mailId ;
    public Sprite icon;
    public string userName;
    public string title;
    public string desc;
    public int timeSec;
    /// <summary>
    /// itemId, rewardNum and itemIcon are parallel lists, read at the same index.
    /// </summary>
    public List<int> itemId;
    public List<int> rewardNum;
    public List<Sprite> itemIcon;
    /// <summary>
    /// 邮件类型，暂时主要用来作为检测Rank 邮件
    /// </summary>
    public int type;

}
public class MailItemDataFriend : MailItemData
{
    public int mailType;
}

public class MailItemDataBeFriend : MailItemData
{
}
