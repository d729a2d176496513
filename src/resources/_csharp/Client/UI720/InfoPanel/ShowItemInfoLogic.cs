/*
 * Shows a shared item-info panel while this object is pressed and hides it on release. The panel
 * is loaded on first press and cached in a static field shared by all instances, so each press
 * points it at this item and transform.
 */
using UnityEngine;
public class ShowItemInfoLogic : MonoBehaviour
{
	private int _itemId;
	private static InfoPanelLogic _infoPanel;
	public ShowItemInfoLogic()
	{
	}
	public void Init(int itemId)
	{
		this._itemId = itemId;
	}
	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (ShowItemInfoLogic._infoPanel == null)
			{
				GameObject gameObject = Resources.Load<GameObject>("Client/UI720/InfoPanel").Clone();
				ShowItemInfoLogic._infoPanel = gameObject.GetComponent<InfoPanelLogic>();
			}
			ShowItemInfoLogic._infoPanel.Init(this._itemId, base.transform);
			ShowItemInfoLogic._infoPanel.gameObject.SetActive(true);
		}
		else
		{
			ShowItemInfoLogic._infoPanel.gameObject.SetActive(false);
		}
	}
	private void OnDrag(Vector2 delta)
	{
		ShowItemInfoLogic._infoPanel.UpdatePosition();
	}
	/// <summary>
	/// Destroying any one instance destroys the shared panel, and the next press loads a new one.
	/// </summary>
	private void OnDestroy()
	{
		if (ShowItemInfoLogic._infoPanel != null)
		{
			UnityEngine.Object.Destroy(ShowItemInfoLogic._infoPanel.gameObject);
		}
		ShowItemInfoLogic._infoPanel = null;
	}
}
