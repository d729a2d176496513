using UnityEngine;

/// <summary>
/// Attach to a collider in the same layer as character.
/// </summary>
public class MechTrigger : SparkBehaviour 
{
    MechBase mech;

    // Use this for initialization
    void Start()
    {
        // GetComponentInChildren searches the parent itself and all its descendants, so the
        // MechBase can sit anywhere under the same parent.
        mech = cachedTransform.parent.GetComponentInChildren<MechBase>();
        if (mech == null)
        {
            Debug.Log("No mech to trigger!");
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (mech != null)
        {
            // The trigger is single-use only when the mech accepts the target; refused targets
            // leave it in place.
            if (mech.trigger(other.gameObject))
            {
                Destroy(cachedGameObject);
            }
        }
        else
        {
            Debug.Log("No mech to trigger!");
            Destroy(cachedGameObject);
        }
        
    }
}
