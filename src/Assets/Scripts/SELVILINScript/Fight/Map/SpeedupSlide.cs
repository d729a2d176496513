/*
 * Speed strip that pushes each hero inside it along the strip's rotated right direction every
 * physics step. The force shrinks as the hero's speed in that direction grows. The effect and the
 * event fire once per entry and rearm when the hero leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeedupSlide : SpecialTerr
{
	public float power = 1000.0f;	
	
    void OnTriggerStay2D(Collider2D other)
    {
        Hero h = other.GetComponent<Hero>();
        if (h != null)
        {
            if (!CanSpecialTerrAdd(h))
                return;
			
			float speedDiff = Vector2.Dot(this.cachedTransform.rotation * Vector3.right, h.cachedRigidBody2D.velocity);// 加速带方向和人物速度的点乘
			// Clamping to 5.2 keeps the division finite and caps the force: at 5.2 or below it is
			// 1000 / 5.2 - 33.3 ≈ 159.
			speedDiff = Mathf.Clamp(speedDiff, 5.2f, float.PositiveInfinity);
			
			// With power 1000 the force drops to 0 at about 30 units/s; at 10 units/s it is 100 -
			// 33.3 = 66.7.
			float forceVaule = Mathf.Clamp(power / speedDiff - 33.3f, 0, float.PositiveInfinity);

			Vector2 force = this.cachedTransform.rotation * Vector3.right * forceVaule;
			
			h.cachedRigidBody2D.AddForce(force);
            
            if (!heros.Contains(h))
            {
                this.PlayEffect(h);  // 单次触发生效
                heros.Add(h);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Hero h = other.GetComponent<Hero>();
        if (h != null)
        {
            heros.Remove(h);
        }
    }

    protected override void PlayEffect(Hero hero)
    {
        // The server skips visuals and the event; clients play the effect, post the event, and
        // also a sound for a Player.
        if (SparkNetwork.isServer)
			return;
        
        base.PlayEffect(hero);

        this.PostEvent(EVENT_USE_SPEEDUP, "onUseSpeedUp", hero);
        
        if (hero is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.speed);
        }
    }
}
