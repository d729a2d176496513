/*
 * Message box whose button closes it at once and then runs onOKClicked if one is set.
 * DoButtonClick passes the click to OnClick in both branches.
 */
using System;
using UnityEngine;
using Spark;
using RalbeTia;
using RalbeTia.Models;

public class CommonMenuLogic : URMenuBase {
	
	public UILabel contentLabel;
	
	public Action onOKClicked;
	
	protected override void DoButtonClick(GameObject btn){
		
		if(onOKClicked!=null){
			
			OnClick(btn);
			
		}else{
			
			OnClick(btn);
		}
	}
	
	public void setText(string text)
	{
		contentLabel.text = text;
	}

	public override void OnClick (GameObject btn)
	{
		base.OnClick(btn);
		unpopImmediate();
		if(onOKClicked != null)
		{
			onOKClicked();
		}
	}
}
