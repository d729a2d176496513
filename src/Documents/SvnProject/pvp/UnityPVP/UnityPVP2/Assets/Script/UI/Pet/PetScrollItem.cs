/*
 * Drives one pet entry in a scroll list. InitItem sets its sprite, lock overlay and selected or
 * background state, then PetItemClicked redraws the selection and restores the lock overlay from
 * the unlock flag that InitItem saved.
 */
using UnityEngine;

public class PetScrollItem : SparkBehaviour {

	public UI2DSprite sprite;
	public Transform unLock;
	public Transform select;
	public Transform bg;

	private int ConfigId;
	private Sprite CfgSprite;
	private bool CfgUnlock;



	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Unlocked means the lock overlay is hidden, so this reflects the last SetActive call rather
	/// than CfgUnlock.
	/// </summary>
	public bool IsItemUnlock {
		get {
			if (unLock.gameObject.activeSelf) {
				return false;
			}
			return true;
		}
	}

	public void InitItem(Sprite _sprite, bool isUnlock, bool isSelect, int configId)
	{
		ConfigId = configId;
		CfgUnlock = isUnlock;
		if(_sprite != null)
		{
			sprite.sprite2D = _sprite;
			UIButton tmpButton = GetComponent<UIButton>();
			if(tmpButton != null)
			{
				tmpButton.normalSprite2D = _sprite;
				// CfgSprite is only kept when a UIButton is present.
				CfgSprite = _sprite;
			} 
		}

		if(isUnlock)
		{
			unLock.gameObject.SetActive(false);
		}else{
			unLock.gameObject.SetActive(true);
		}

		if(isSelect)
		{
			select.gameObject.SetActive(true);
			bg.gameObject.SetActive(false);
		}else{
			select.gameObject.SetActive(false);
			bg.gameObject.SetActive(true);
		}
	}

	public void SelectThis()
	{

	}

	public void PetItemClicked(bool isSelect)
	{
		unLock.gameObject.SetActive(!CfgUnlock);
		if(isSelect)
		{
			select.gameObject.SetActive(true);
			bg.gameObject.SetActive(false);
		}else{
			select.gameObject.SetActive(false);
			bg.gameObject.SetActive(true);
		}
	}
}
