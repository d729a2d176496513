/*
 * Fills one leaderboard row from the values given to setValue, writing text to UILabel components
 * and sprites to UI2DSprite components on the assigned GameObjects. It also handles the row's
 * buttons: sending a heart to FriendId, adding FriendId as a friend, and toggling the user's
 * CanRecieveHerart setting. The two network actions run TCP client coroutines and, on failure,
 * show the server message in a common popup. setValue must run first so that FriendId is set.
 */
using UnityEngine;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class RankItem : SparkBehaviour
{
	public GameObject rankBadge;
    public GameObject goRank;
    public GameObject imgGroupRank;
    public GameObject goName;
    public GameObject goPortrait;
    public GameObject goLevel;
    public GameObject goScore;
    public GameObject goGoldTotal;
    public GameObject goDiamondTatal;
    public GameObject goHeroLv;
    public GameObject goPetLv;
    public GameObject goHeroImg;
	public GameObject goPetImg;
    public GameObject btnOnOff;
    public GameObject goBg;
	public GameObject goCanPromote;
	public GameObject btnAddFriend;
	public GameObject sendHeardBtn;

    public UI2DSprite onOffSprite;
    public Sprite[] groupRankSprites;
    public Sprite mineBg;
    public Sprite otherBg;
    public Sprite on;
    public Sprite off;
    public Sprite arrow;
	public UILabel m_TxtAttack;
	int FriendId;
	bool isOpenSendHeard = false;

	public void setValue(int index ,int _friendId, int level,int groupRank, int pvpRank, string name, string portrait, int heroLv, int petLv, int score,int goldTotal, int diamondTotal, string heroImg,string petImg, bool isSelf, bool isFriend)
	{
		FriendId = _friendId;
        // index is 1-based here. Ranks 1 to 3 use a badge sprite, so index 2 picks
        // groupRankSprites[1], and higher ranks show the number as text.
        if (index > 3)
        {
            if (goRank != null)
            {
                setText(goRank, index.ToString());
            }
        }
        else
        {
            if (imgGroupRank != null)
            {
                setImage(imgGroupRank, groupRankSprites[index - 1]);
            }
        }


        // Text targets are optional and skipped when unassigned. goPetImg, goHeroImg and goBg are
        // written without checks, so they must be assigned.
        if (goName != null)
        {
	        setText(goName, name);
        }

        if (goScore != null)
			setText(goScore, score.ToString());

		if(goGoldTotal != null)
		{
			setText(goGoldTotal,goldTotal.ToString());
		}

		if(goDiamondTatal != null)
		{
			setText(goDiamondTatal,diamondTotal.ToString());
		}

        if (goHeroLv != null)
            setText(goHeroLv, "Lv" + heroLv.ToString());

        if (goPetLv != null)
			setText(goPetLv, "Lv"+petLv.ToString());


		setImage(goPetImg,PreLoadManager.Instance.GetPetIcon(petImg));

        if (rankBadge != null)
        {
            // The clamp only affects the badge lookup, because goScore already shows the raw
            // score.
            if (score <= 0) score = 0;
            Sprite sprite = PlayerRankManager.Instance.GetRankBadg(score);
            setImage(rankBadge, sprite);
        }
        setImage(goHeroImg, PreLoadManager.Instance.GetHeroSmallIcon(heroImg));
        // Own rows get mineBg and all others get otherBg.
        if (!isSelf)
        {
            setImage(goBg, otherBg);
        }

        if (isSelf)
        {
            setImage(goBg, mineBg);
        }

    }

	/// <summary>
	/// 给好友发心
	/// </summary>
	public void ClickToSendHeart()
	{
        // FriendId is cast to uint for the request. Only result.Success decides the outcome; the
        // first callback argument is not read.
        StartCoroutine(URTCPClient.Instance.sendHeart((uint)FriendId, (suc, result) =>{
            if (result.Success)
            {
                sendHeardBtn.BeGray(false);
                this.PostEvent(FriendRankItem.EVENT_SENT_HP,FriendRankItem.EVENT_SENT_HP,3);
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
            }
        })
           );
	}

	public void ClickToSendBtnOnOff()
	{
		// Flips the setting between 0 and 1: 0 becomes 1 and shows the off sprite, and any other
		// value becomes 0 and shows the on sprite.
		if(UserConfig.Instance.CanRecieveHerart == 0)
		{
			UserConfig.Instance.CanRecieveHerart = 1;
			onOffSprite.sprite2D = off;
		}
		else
		{
			UserConfig.Instance.CanRecieveHerart = 0;
			onOffSprite.sprite2D = on;
		}
	}

    public void ClickToAddFriend()
    {
        StartCoroutine(URTCPClient.Instance.addFriend((uint)FriendId, (suc, result) =>{
            if (result.Success)
            {
				btnAddFriend.SetActive(false);
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
            }})
        );
    }
	private void setText(GameObject go, string text)
	{
		// Expects a UILabel on go.
		go.GetComponent<UILabel>().text = text;
	}
	private void setImage(GameObject go, Sprite image)
	{
		UI2DSprite sprite = go.GetComponent<UI2DSprite>();
		sprite.sprite2D = image;
		// Invalidates the widget after the sprite swap so it redraws with the new image.
		sprite.Invalidate(false);
	}

}
