/*
 * Fills a ranking row's name and number labels, either from a PVP group player's gold total or
 * from the local user's own data.
 */
using UnityEngine;
using RalbeTia.Models;

public class MainMenuRankPref : MonoBehaviour
{
    public UI2DSprite ImgIcon;
    public UILabel TxtName;
    public UILabel TxtNumber;

    public void Init(PVPGroupPlayerInfo info)
    {
        TxtName.text = info.name;
        TxtNumber.text = info.pvpGoldTotal.ToString();
    }

    public void InitSelf()
    {
        TxtName.text = UserData.Instance.name;
        TxtNumber.text = UserData.Instance.pvpGoldTotal.ToString();
    }
}
