/*
 * Keeps a list, with no duplicates, of solid Ground colliders under this trigger. It sends
 * OnStepGround up the hierarchy when the list goes from empty to one entry, and OnOffGround when
 * it becomes empty. A sweep every second drops colliders that are destroyed, disabled or triggers.
 */
using UnityEngine;
using System.Collections.Generic;
using Spark;

public class GroundCheck : MonoBehaviour
{
    public List<Collider2D> contactColliders = new List<Collider2D>();

    void Start()
    {
        InvokeRepeating("CheckCollider", 1, 1);
    }
    void CheckCollider()
    {
        for (int i = 0; i < contactColliders.Count; i++)
        {
            if (contactColliders[i] == null || !contactColliders[i].enabled || contactColliders[i].isTrigger)
            {
                // Emptying the list in the sweep reports OnOffGround, just as an exit would.
                contactColliders.RemoveAt(i);
                if (contactColliders.Count == 0)
                {
                    SendMessageUpwards("OnOffGround");
                }
                SparkLog.LogWarning("Ground Check remove destroyed Ground!,remain count=" + contactColliders.Count);
            }
        }
    }
 
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ground") && !other.isTrigger && !contactColliders.Contains(other))
        {
            contactColliders.Add(other);
            if (contactColliders.Count == 1)
            {
                SendMessageUpwards("OnStepGround");
            }
        }
    }
    public void Reset()
    {
        contactColliders.Clear();
        // Sends OnOffGround unconditionally, even when the list was already empty.
        SendMessageUpwards("OnOffGround");
    }
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Ground") && contactColliders.Contains(other))
        {
            contactColliders.Remove(other);
            if (contactColliders.Count == 0)
            {
                SendMessageUpwards("OnOffGround");
            }
        }
    }
}
