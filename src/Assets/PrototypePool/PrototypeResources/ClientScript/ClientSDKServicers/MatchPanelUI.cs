/*
 * Abstract base for match menus that writes numbers, map previews, votes and avatars into child
 * widgets found by name under cachedGameObject. Indexed widgets are looked up by a fixed prefix
 * plus the index, and sprites are loaded from Resources folders on each call. Countdown start and
 * stop go to the RaceStartCountDown component found among the panel's children.
 */
using UnityEngine;
using System;

using LIBWebAPIProtocol;

public abstract class MatchPanelUI : MenuBase
{
    private int _countDown;
    private Coroutine _cdCor;

    /// <summary>
    /// Each label is looked up again on every call, and each value is shown as plain decimal text.
    /// </summary>
    protected void setTopBarValue(int hp, int diamond, int gold)
    {
        this.cachedGameObject.FindChild("txtHP").GetComponent<UILabel>().text = hp.ToString();
        this.cachedGameObject.FindChild("txtDiamond").GetComponent<UILabel>().text = diamond.ToString();
        this.cachedGameObject.FindChild("txtGold").GetComponent<UILabel>().text = gold.ToString();
    }

    /// <summary>
    /// The index picks a matching pair of widgets: index 2 uses "imgMap2" and "txtMap2". The path
    /// is relative to Client/Images/LevelPreview inside a Resources folder.
    /// </summary>
    protected void setMap(int index,string name, string path)
    {
        this.cachedGameObject.FindChild("imgMap" + index).GetComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("Client/Images/LevelPreview/" + path);
        this.cachedGameObject.FindChild("txtMap" + index).GetComponent<UILabel>().text = name;
    }

    protected void setVoteText(int index, int vote)
    {
        this.cachedGameObject.FindChild("txtVote" + index).GetComponent<UILabel>().text = vote.ToString();
    }

    /// <summary>
    /// The view string is a sprite path relative to Client/Images/HeroBig, loaded into the
    /// "imgAvatar" widget for that index.
    /// </summary>
    protected void setPlayerImage(int index, string view)
    {
        this.cachedGameObject.FindChild("imgAvatar" + index).GetComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("Client/Images/HeroBig/" + view);
    }

    /// <summary>
    /// startTime is passed through unchanged, and the child countdown component is the one that
    /// invokes onFinished.
    /// </summary>
    protected void startCountDown(UInt64 startTime, Action onFinished)
    {
        RaceStartCountDown countdown = GetComponentInChildren<RaceStartCountDown>();
        countdown.countDownTo(startTime, onFinished);
    }

    /// <summary>
    /// Stops this panel's own coroutines first and then the countdown's. The second step is skipped
    /// when no RaceStartCountDown exists among the children.
    /// </summary>
    protected void stopCountDown()
    {
        StopAllCoroutines();
        RaceStartCountDown countdown = GetComponentInChildren<RaceStartCountDown>();
        if (countdown != null)
            countdown.StopAllCoroutines();
    }
}
