/*
 * Lets the player set a name, prefilled with a generated one on start and whenever the RandomName
 * button is clicked. setName first rejects empty text, the placeholder text and forbidden words
 * locally. It then sends the name to the server and, on success, stores it in UserData and closes.
 */
using UnityEngine;
using RalbeTia;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class SettingNameMenu : URMenuBase, IWaitEvent
{
	public UIInput nameInput;

	bool isFinish = false;

	public override void onStart()
	{
		RandomName();
	}

	public override void OnClick(GameObject btn)
	{
		base.OnClick(btn);
		switch (btn.name) {
		case "setName":
			setName();
			break;
		case "RandomName":
			RandomName();
			break;
		}
	}

	void setName()
	{
		if (string.IsNullOrEmpty(nameInput.label.text) || nameInput.label.text.Trim() == "请输入用户名" || NameForbiddenConfig.HasForbiddenWord(nameInput.label.text.Trim()))
		{
			popCommonMenu("用户名无效", null);
			return;
		}
		StartCoroutine(SparkSingleton<URRestClient>.Instance.setPlayerName(nameInput.label.text, "1", (result) =>
		{
			if (result.Success)
			{
				success();
				unpopMe();
			}
			else
			{
				popCommonMenu(result.Message, null);
			}
		}));
	}

	void OnDestroy()
	{
		// IsEventFinished reports true only once this menu has been destroyed.
		isFinish = true;
	}

	public bool IsEventFinished(object evt)
	{
		return isFinish;
	}

	void success()
	{
		UserData.Instance.name = nameInput.label.text;
	}

	void RandomName()
	{
		nameInput.label.text = nameRamdonConfig.Instance.pleaseGivemeAName(false);
	}
}
