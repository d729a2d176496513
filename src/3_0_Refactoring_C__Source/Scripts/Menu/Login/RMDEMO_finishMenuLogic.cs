/*
 * Finish screen that sizes its mask collider to the mask sprite on start. Clicking btnNext,
 * btnConfig or btnRefresh removes the battle menu, shows the main menu, loads the empty client
 * scene and disconnects the client.
 */
using System.Collections.Generic;
using UnityEngine;
using MS.Utility;
using ProtoBuf;
using uLobby;
using MS.BIRT;
using Os;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;


public class RMDEMO_finishMenuLogic : MenuBase 
{
    static Dictionary<string, int> ffs;
    public override void onStart()
    {
        var mask = cachedTransform.FindChild("mask");
        var info = mask.GetComponent<UI2DSprite>().localSize;
        // The collider copies the sprite's width and height, with a depth of 1 so the box is not
        // flat.
        mask.GetComponent<BoxCollider>().size = new Vector3(info.x, info.y, 1);
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable) return;

        switch (btn.name)
        {
            // All three buttons share one action, and any other button name does nothing.
            case "btnNext":
            case "btnConfig":
            case "btnRefresh":
                returnToStartMenu();
                break;
            default:
                break;
        }
       
    }

    void returnToStartMenu()
    {
        SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
        popNextMenu("MainMenu");
        SceneManager.LoadScene("Client_Empty");

        RMDEMO_Client.Instance.DisConnect();
    }

}
