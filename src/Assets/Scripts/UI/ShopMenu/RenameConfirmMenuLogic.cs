/*
 * Confirms a rename. The current name is shown on open, and a confirm runs a forbidden-word check
 * and then the server update; the local user data changes and the menu closes only on success.
 */
using UnityEngine;
using Spark;
using System;
using RalbeTia.Models;

public class RenameConfirmMenuLogic : URMenuBase {

	public UILabel TxtName;
    public GameObject BtnConfirm;

    public Action OnNameChanged;

	#region override function

	public override void onStart() {
		base.onStart ();
		TxtName.text = UserData.Instance.name;
		// After a first rename, the confirm button shows its txt caption instead of txtFree,
		// matching the diamond charge applied on success.
		if (UserData.Instance.isRename) {
			BtnConfirm.transform.FindChild("txt").gameObject.SetActive(true);
			BtnConfirm.transform.FindChild("txtFree").gameObject.SetActive(false);
		}
	}	
	
	public override void OnClick (GameObject btn)   
	{
		base.OnClick (btn);
		switch(btn.name) {
		case "btnConfirm":
			String newName = TxtName.text;
			if(NameForbiddenConfig.HasForbiddenWord(newName)){
				popCommonMenu("用户名无效", null);
				return;
			}
			// The callback decides everything. On success, 50 diamonds are deducted locally only
			// if a rename had already been done; then the name is stored, isRename is set,
			// OnNameChanged is raised and the menu closes. On failure, the server message is shown
			// and the menu stays open.
			StartCoroutine(SparkSingleton<URRestClient>.Instance.updateUserName(newName,result=>{
				if(result.Success){
					if (UserData.Instance.isRename) {
						UserData.Instance.diamond -= 50;
						UpperBarLogic.Instance.updateValues();
					}
					UserData.Instance.name = newName;
					UserData.Instance.isRename = true;
					if (OnNameChanged != null)
                    {
						OnNameChanged();
                    }	
					popCommonMenu("修改成功",null);
					unpopMe();
				}else{
					URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message, null);
				}
			}));
			break;
		case "btnCancel":
			unpopMe();
			break;
		} 
	}	
	#endregion
}
