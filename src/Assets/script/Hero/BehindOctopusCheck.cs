/*
 * Tracks Ground-tagged trigger contacts in a list with no duplicates. BehindOctopusBegin is sent
 * up the hierarchy only when the first contact begins. Leaving contacts only shrinks the list and
 * sends no message.
 */
using UnityEngine;
using System.Collections.Generic;
public class BehindOctopusCheck : MonoBehaviour
{
    private List<Collider2D> contactColliders = new List<Collider2D>();
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ground" && !contactColliders.Contains(other))
        {
            contactColliders.Add(other);
            if (contactColliders.Count == 1)
            {
                SendMessageUpwards("BehindOctopusBegin");
            }
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Ground" && contactColliders.Contains(other))
        {
            contactColliders.Remove(other);
        }
    }
}
