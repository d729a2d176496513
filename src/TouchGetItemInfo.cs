/*
 * While pressed, shows the information bar filled with this itemId's tips; releasing the press
 * hides it again.
 */
using UnityEngine;

public class TouchGetItemInfo : MonoBehaviour {
    public int itemId;
    public GameObject informationBar;

    private void OnPress(bool state)
    {
        if (state == true)
        {
            informationBar.SetActive(true);
            informationBar.GetComponent<InfoTipsBar>().setValue(itemId);
        }
        else
        {
            informationBar.SetActive(false);
        }

    }
	
}
