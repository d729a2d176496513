/*
 * Yes/no dialog in which any button closes it, and the callback then receives true only for a
 * button named "sure".
 */
using System;
using UnityEngine;
using Spark;
using RalbeTia;
using RalbeTia.Models;

public class CommonChooseMenu : URMenuBase {

	public Action<bool> callback;
	public UILabel tips;
	
	public override void OnClick (GameObject btn)
	{
		base.OnClick(btn);
		unpopMe();
		
		if(callback != null)
		{
			callback(btn.name == "sure");
		}
	}	
	
	public void setContent(string tipsContent, Action<bool> callback = null)
	{
		tips.text = tipsContent;
		this.callback = callback;
	}
}
