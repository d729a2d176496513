/*
 * Lets the player choose a face icon from a grid and saves the choice per user. onStart counts the
 * icons on the PlayerFace resource and clones one grid item per icon, each with a click listener.
 * It then restores the saved index through OnSelectImg, which marks the selection via ChangeState.
 * The Sure button stores the index under the user-specific key and updates the main menu's face if
 * that menu is open.
 */
using UnityEngine;
using com.u8.sdk;
using RalbeTia;
using RalbeTia.Models;
using RalbeTia.ServiceRequest.Response;
using RalbeTia.ServiceRequest.Request;

public class SelectUserImgBar: URMenuBase
{
	private GameObject imgPrefab;
	public UIGrid uigrid;
	private string userpath;

	int imgCount = 10;

	int imgIndex = 1;

	public override void onStart()
	{
		imgCount = Resources.Load<GameObject>("Client/Images/PlayerFace").GetComponent<IconRef> ().m_Icons.Length;
		userpath = UserData.Instance.id + "SetImg";
		imgPrefab = cachedGameObject.FindChild ("imgPrefab");
		StartInit ();

		int rangIconIndex = SparkSingleton<PlayerPrefsManager>.Instance.GetInt (userpath);
		// A saved index beyond the last icon falls back to the first one.
		if (rangIconIndex >= imgCount)
			rangIconIndex = 0;
		OnSelectImg(uigrid.GetChild (rangIconIndex).gameObject);
	}

	void StartInit()
	{
		
		for(int i = 0; i < imgCount; i++)
		{
			var item = imgPrefab.Clone();
			UIEventListener listener = UIEventListener.Get (item.gameObject);
			listener.onClick += OnSelectImg;
			UI2DSprite icon = item.FindChild ("img").GetComponent<UI2DSprite> ();
			icon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon (i.ToString());
			item.setParent(uigrid.transform);
		}
		uigrid.repositionNow = true;
	}

	public void OnSelectImg(GameObject btn)
	{
		int index = uigrid.GetIndex(btn.transform);                       
		
		// Clicking the icon that is already selected changes nothing.
		if(imgIndex == index)
		{
			return ;
		}
		imgIndex = index;
		ChangeState(index);
	}

	void ChangeState(int _index)
	{
		for(int i = 0 ; i < imgCount; i++ )
		{
			uigrid.transform.GetChild (i).transform.FindChild ("clickState").gameObject.SetActive (i == _index);
		}
	}

	public override void OnClick(GameObject btn)
	{
		base.OnClick(btn);
		if (btn.name == "Sure")
		{
			SparkSingleton<PlayerPrefsManager>.Instance.SetInt (userpath, imgIndex);
			var mainMenu = SparkSingleton<UIManager>.Instance.getMenu<MainMenuLogic3>();
			if (mainMenu != null)
			{
				mainMenu.SetUserRankingFace (imgIndex);
			}
			unpopMe();
		}
		// Mask closes the bar without saving the choice.
		if (btn.name == "Mask")
		{
			unpopMe();
		}
	}
}
