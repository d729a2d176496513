/*
 * Forced-guide overlay that keeps its icon over the button at path btnName in menuName, updating
 * every frame. Clicking guideBtn runs onClick, then closes the overlay.
 */
using UnityEngine;

//强制性引导图标 引导界面

public class ForceGuideMenu : URMenuBase
{
	public Transform GuideIcon;

	public MenuBase menuName { get; set; }
	public string btnName { get; set; }

	public System.Action onClick;

	Transform guidePos;

	public override void onStart()
	{
		base.onStart ();
		Init();
	} 
		
	/// <summary>
	/// menuName and btnName must be set before start. With no matching child the icon stays hidden
	/// and Update never moves it.
	/// </summary>
	public void Init()
	{
		guidePos = this.menuName.cachedTransform.Find(this.btnName);
		if(guidePos != null)
		{
			this.GuideIcon.position = guidePos.position;
		}
		else
		{
			this.GuideIcon.gameObject.SetActive(false);
		}
	}
	
	void Update()
	{
		if(guidePos != null)
		{
			this.GuideIcon.position = guidePos.position;
		}
	}
	
	public override void OnClick( GameObject btn)
	{
		base.OnClick ( btn);
		switch (btn.name)
		{
			case "guideBtn":
				if (onClick != null) 
				{
					onClick();
				}
				unpopMe();
				break;
				
			default: break;
		}
		
	}
}
