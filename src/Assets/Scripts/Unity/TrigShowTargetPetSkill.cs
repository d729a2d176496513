/*
 * When the assigned hero enters this trigger, it gets full pet energy, a Mount owned by the player
 * is attached to the player's object, and a pet-added notification carrying the hero's pet view is
 * posted.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TrigShowTargetPetSkill : MonoBehaviour
{
    public Hero target;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Hero hero = collision.GetComponent<Hero>();
        // Other heroes entering the trigger cause nothing.
        if (hero == this.target)
        {
            string petView = this.target.GetComponent<HeroAttribute>().GetPetView();
            target.PetEnergy = 100f;
            // The Mount is added before posting so the notification below can send it as the
            // sender.
            Player.Instance.cachedGameObject.AddComponent<Mount>().owner = Player.Instance;
            NotificationCenter.Default.PostNotification(Player.Instance.GetComponent<Mount>(), ClientBattleManager.Evt2String[EvtType.OnPetAdded], petView);
        }
    }
}
