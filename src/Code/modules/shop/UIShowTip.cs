/*
 * On Start, refreshes the render queue of every SpriteRenderQ below this object, then calls the
 * onStart hook so subclasses can add their own setup.
 */
using UnityEngine;

public class UIShowTip : SparkBehaviour {

    void Start()
    {
        var sprite = GetComponentsInChildren<SpriteRenderQ>();
        for (int i = 0; i < sprite.Length; i++)
        {
            sprite[i].updateRenderQ();
        }

        onStart();
    }

    protected virtual void onStart()
    { 
    
    }
}
