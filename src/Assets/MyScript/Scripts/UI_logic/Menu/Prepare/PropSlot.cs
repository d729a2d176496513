/*
 * Fills one display row with a name, an icon loaded from Resources, a spec text and a bar at value
 * over max, so 3 of 4 gives 0.75.
 */
using UnityEngine;

public class PropSlot : SparkBehaviour {

    public UILabel value;
    public UILabel spec;

    public UILabel name;
    public UI2DSprite icon;
    public UISlider bar;

    public void set(string icoName, string strName, int value, int max, string strSpec) 
    {
        this.name.text = strName;
        this.icon.sprite2D = Resources.Load<Sprite>(icoName);
        this.spec.text = strSpec;

        this.bar.value = (float)value / (float)max;
    }
}
