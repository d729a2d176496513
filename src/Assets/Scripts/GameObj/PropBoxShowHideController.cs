/*
 * Shows a set of IHideable targets while a Player is inside this trigger and hides them when one
 * leaves. Start collects the IHideable from each non-null target once and hides them all if
 * startHidden is set. Targets added after Start are never shown or hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropBoxShowHideController : SparkBehaviour
{
    public List<GameObject> targetsPrefab;
    public List<GameObject> targets;

    List<IHideable> hides = new List<IHideable>();

    public bool startHidden = true;

    void Start()
    {
        if (targets == null)
        {
            targets = new List<GameObject>();
        }
        // Runs once; hides is built only here, and null entries or objects without IHideable are
        // skipped.
        for (int i = 0; i < targets.Count; ++i)
        {
            GameObject target = targets[i];
            if (target != null)
            {
                IHideable hide = targets[i].GetInterface<IHideable>();
                if (hide != null)
                {
                    hides.Add(hide);
                }
            }
        }
        if (startHidden)
        {
            stopPlay();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Player player = other.GetComponent<Player>();
        if (player != null)
        {
            startPlay();
        }
    }

    /// <summary>
    /// No count of players inside is kept, so any Player leaving hides every target.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        Player player = other.GetComponent<Player>();
        if (player != null)
        {
            stopPlay();
        }
    }

    /// <summary>
    /// startPlay and stopPlay differ only in the visibility passed to each collected target.
    /// </summary>
    void startPlay()
    {
        for (int i = 0; i < hides.Count; ++i)
        {
            IHideable hide = hides[i];
            if (hide != null)
            {
                hide.setVisible(true);
            }
        }
    }

    void stopPlay()
    {
        for (int i = 0; i < hides.Count; ++i)
        {
            IHideable hide = hides[i];
            if (hide != null)
            {
                hide.setVisible(false);
            }
        }
    }
}
