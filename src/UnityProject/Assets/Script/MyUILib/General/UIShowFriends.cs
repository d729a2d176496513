/*
 * Displays one friend entry: portrait, name, level, plus a win count and state sprites chosen by
 * the flag passed to setFirendInfo. Searching records whether matchmaking is in progress and swaps
 * the background. ClickMySelf never starts a game. It only passes one of three fixed messages to
 * playWithFriend, picked from those two flags.
 */
using System;
using SimpleJSON;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using uLink;

public class UIShowFriends : SparkBehaviour
{
    public UI2DSprite img;
    public UILabel FriendName;
    public UILabel FriendLevel;
    public UILabel VictoryNum;
    public UI2DSprite FriendState;
    /// <summary>
    /// Index 0 is used when the state flag is true and index 1 when it is false; bgState follows
    /// the same rule.
    /// </summary>
    public UnityEngine.Sprite[] state;
    public UnityEngine.Sprite[] bgState;
    public UI2DSprite mySelf;

    public System.Action<string> playWithFriend;
    /// <summary>
    /// Set by setFirendInfo; Searching uses it to restore the right background when searching ends.
    /// </summary>
    private bool State;
    private bool isSearch;

    public void setFirendInfo(UnityEngine.Sprite _img, string _name, bool _state, int _victoryNum, int _level)
    {
        img.sprite2D = _img;
        FriendName.text = _name;
        FriendLevel.text = "Lv." + _level.ToString();
        State = _state;
        if (_state)
        {
            FriendState.sprite2D = state[0];
            VictoryNum.text = _victoryNum.ToString();
            mySelf.sprite2D = bgState[0];
        }
        else
        {
            FriendState.sprite2D = state[1];
            // When the flag is false the win count is replaced with "N/A".
            VictoryNum.text = "N/A";
            mySelf.sprite2D = bgState[1];
        }
    }

    public void Searching(bool isSearching)
    {
        isSearch = isSearching;
        // While searching, the background is bgState[1] regardless of the state flag.
        if (isSearching)
        {
            UnityEngine.Sprite s = bgState[1];
            mySelf.sprite2D = s;
            if (s != null)
            {
                return;
            }
            mySelf.sprite2D = bgState[1];
        }
        else
        {
            if (State)
            {
                mySelf.sprite2D = bgState[0];
            }
            else
            {
                mySelf.sprite2D = bgState[1];
            }
        }
    }

    /// <summary>
    /// playWithFriend is called without a null check, so it has to be assigned before any click.
    /// While searching, the same message goes out for both states; otherwise the state flag picks
    /// between two others.
    /// </summary>
    public void ClickMySelf()
    {
        string text;
        if (State)
        {
            if (isSearch)
            {
                text = "匹配中无法邀请好友";
                playWithFriend(text);
            }
            else
            {
                text = "功能暂未开放";
                playWithFriend(text);
            }
        }
        else
        {
            if (isSearch)
            {
                text = "匹配中无法邀请好友";
                playWithFriend(text);
            }
            else
            {
                text = "好友不在线";
                playWithFriend(text);
            }
        }
    }
}
