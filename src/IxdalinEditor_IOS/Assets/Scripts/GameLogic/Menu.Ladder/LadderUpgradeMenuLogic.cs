/*
 * Plays the result of a ranked match on the rank panel. It finds the local player's entry in the
 * match result, passes its point change to PlayerRankManager, and shows the badge for the previous
 * points. If the rank changed, it plays a promotion or demotion effect and swaps in the new badge.
 * Otherwise it adds or removes one star according to the star change. Each path reports through
 * callback: false while the panel stays open, and true when ReturnMainMenu closes it. callback
 * must be assigned before CheckRank or a confirm click.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Models;
using System.Linq;
using System;

public class LadderUpgradeMenuLogic : URMenuBase {

	//升星、阶位提升特效
	public List<GameObject> upstarEffect;
    public List<GameObject> downstarEffect;
    public List<GameObject> star;
	//token 光碟
	public UI2DSprite rankToken;
	public List<GameObject> badgeEffect;
    public RankPVPResult result;
    public GameObject congratulation;
    public Action<bool> callback;
    public GameObject upEffect;
    
    public void CheckRank()
    {
        var logic = PlayerRankManager.Instance;
        var isUp = logic.CheckPVPRankUpOrDown();
        // Only works when result is a BountyPVPResult that holds an entry for the local player;
        // LINQ First throws if there is none.
        var data = ((BountyPVPResult)result).matchDatas.First(s => s.id == UserData.Instance.id);
        logic.addPoint = data.pointAdd;
        StartCoroutine(logic.CheckIsUp());
        var befImage = logic.GetRankBadg(data.point - Mathf.Abs(data.pointAdd));
        var afterImage = logic.GetRankBadg(data.point);
        rankToken.sprite2D = befImage;
        if (isUp)
        {
            // A promotion clears the stars and lights the first one. A demotion shows all five
            // stars with a fade.
            if(data.pointAdd > 0)
            {
                 congratulation.gameObject.SetActive(true);
                ClearAllStar();
                badgeEffect[0].SetActive(true);
                upEffect.GetComponent<Animator>().enabled = true;
                AddStar(1);
            }
            else
            {
                GetComponent<TweenAlpha>().PlayForward();
                JustDisStar(5);
                badgeEffect[1].SetActive(true);
            }
           
            rankToken.sprite2D = afterImage;
            callback(false);
        }
        else
        {
            //星星变化
            var starStatus = logic.CheckStarUpOrDown(data.point);
            var currentStar = logic.getStarCount(data.point);
            // Status 1 is handled as a star gain, status 2 as a star loss, and anything else
            // closes the panel at once.
            switch (starStatus)
            {
                //加 
                case 1:
                    if (currentStar != 0)
                    {
                        // Shows the stars already held, then animates the new one. For example,
                        // with currentStar 3, stars 0 and 1 are shown and star 2 gets the up
                        // effect.
                        JustDisStar(currentStar - 1);
                    }
                    AddStar(currentStar);
                    GetComponent<TweenAlpha>().PlayForward();
                    callback(false);
                    break;
                case 2:
                    // A count of 5 is treated as 0. For example, with currentStar 2, stars 0 to 2
                    // are shown, then star 2 is removed with the down effect, leaving two.
                    currentStar = currentStar == 5 ? 0 : currentStar;
                    if (currentStar < 5)
                    {
                        JustDisStar(currentStar + 1);
                    }
                    DestroyStar(currentStar);
                    GetComponent<TweenAlpha>().PlayForward();
                    callback(false);
                    break;
                default:
                    ReturnMainMenu(true);
                    break;
            }

        }
    }

    void ClearAllStar()
    {
        for (int i = 0; i < star.Count;i++ )
        {
            star[i].SetActive(false);
        }
    }
    void JustDisStar(int starCount)
    {
        for (int i = 0; i < starCount;i++ )
        {
            star[i].SetActive(true);
        }
    }
    /// <summary>
    /// starIndex is 1-based, unlike DestroyStar, which is 0-based.
    /// </summary>
    void AddStar(int starIndex)
    {
        star[starIndex - 1].SetActive(true);
        upstarEffect[starIndex - 1].SetActive(true);
    }
    void DestroyStar(int starIndex)
    {
        downstarEffect[starIndex].SetActive(true);
        star[starIndex].SetActive(false);
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        if(btn.name == "btnConfirm")
        {
            ReturnMainMenu(true);
        }
    }
    void ReturnMainMenu(bool state)
    {
        // The callback runs before the menu closes.
        callback(state);
        unpopMe();
    }
}
