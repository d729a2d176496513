/*
 * Any collider that enters sets target's Stamina to HP, every time, with no check on what entered.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TrigSetTargetHP : MonoBehaviour
{
    public Hero target;
    public int HP;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (target != null)
        {
            target.Stamina = HP;
        }
    }
}
