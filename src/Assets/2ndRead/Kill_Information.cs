/*
 * Shows kill feed names with a test prefix and hides its own GameObject three seconds later.
 */
using UnityEngine;
using System.Collections;

public class Kill_Information : MonoBehaviour {

    public UILabel  killerName;
    public UI2DSprite killerImg;

    public UILabel victimName;
    public UI2DSprite victimImg;
    public UISprite testImg1;
    public UISprite testImg2;
    public UISprite testImg3;
    public UISprite testImg4;
    public UISprite testImg5;

    public void KillerInfomation(string getKillerName , UI2DSprite getKillerImg , string getVictimName  , UI2DSprite getVictimImg)
    {
        killerName.text = "TestID" + getKillerName;

        victimName.text = "TestID" + getVictimName;

        StartCoroutine(CloseTips());
    }

    /// <summary>
    /// Runs as a coroutine, so deactivating the object before the three seconds pass stops it
    /// before the hide step.
    /// </summary>
    IEnumerator CloseTips()
    {
        yield return new WaitForSeconds(3f);
        this.gameObject.SetActive(false);
    }
}
