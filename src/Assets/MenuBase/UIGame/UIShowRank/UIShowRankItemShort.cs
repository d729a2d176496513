/*
 * Fills one compact rank row: ranks 1 to 3 take their medal sprite from rankIndexSprite[rank - 1],
 * higher ranks hide the icon, and the rank number and avatar are always set.
 */
using UnityEngine;

public class UIShowRankItemShort : SparkBehaviour {
    /// <summary>
    /// 排名图标
    /// </summary>
    public UI2DSprite m_RankIcon;
    /// <summary>
    /// 排名Text
    /// </summary>
    public UILabel m_TxtRank;
    /// <summary>
    /// 用户头像
    /// </summary>
    public UI2DSprite m_UserIcon;


    public Sprite[] rankIndexSprite;

    public void SetValue(int rank ,Sprite userIcon)
    {
        if(rank <= 3)
        {
            m_RankIcon.sprite2D = rankIndexSprite[rank - 1];
        }else
        {
            m_RankIcon.gameObject.SetActive(false);
        }
        m_TxtRank.text = rank.ToString();
        m_UserIcon.sprite2D = userIcon;
    }
}
