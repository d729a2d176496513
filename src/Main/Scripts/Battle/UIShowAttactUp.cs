/*
 * Shows a change in attack value. A positive count writes "+count" to the up label with the up
 * effect, and a negative count writes the count to the down label with the down effect. Zero
 * leaves both effects hidden. Both effects are also hidden on start and whenever the object is
 * disabled.
 */
using UnityEngine;
using Spark;

public class UIShowAttactUp : SparkBehaviour 
{
    public UILabel upCount;
    public UILabel downCount;
    public Transform UpEffect;
    public Transform DownEffect;

    void Start()
    {
        UpEffect.gameObject.SetActive(false);
        DownEffect.gameObject.SetActive(false);
    }

    public void ShowAttactUp(int count)
    {
        // Only the up label is cleared; the down label keeps its last text while its effect is
        // hidden.
        upCount.text = string.Empty;
        UpEffect.gameObject.SetActive(false);
        DownEffect.gameObject.SetActive(false);

        if (count > 0)
        {
            upCount.text = "+" + count.ToString();
            UpEffect.gameObject.SetActive(true);
        }
        else if (count < 0)
        {
            downCount.text = count.ToString();
            DownEffect.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        UpEffect.gameObject.SetActive(false);
        DownEffect.gameObject.SetActive(false);
    }
}
