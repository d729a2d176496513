using UnityEngine;

/// <summary>
/// The client-side effects of a hero's own movement and state (on the hero prefab beside HeroAttribute): the dust of
/// running, jumping and air jumping (particle systems of the prefab), the smoke of a missile hit and the slow-down
/// cloud while any slowing effect lasts (Client/Character/Effect prefabs kept on the hero), and one-shot effects for a
/// special terrain and for stamina picked up.
/// </summary>
public class HeroEffectManager : SparkBehaviour
{
    private const string HIT_SMOKE = "Client/Character/Effect/hitSmoke";
    private const string SPEED_DOWN = "Client/Character/Effect/SpeedDown";
    private const string SPECAIL_TERR = "Client/Character/Effect/SpecailTerr";
    private const float ONE_SHOT_TIME = 2f;

    public ParticleSystem groundSmoke;
    public ParticleSystem jumpSmoke;
    public ParticleSystem airJumpSmoke;
    public ParticleSystem addStaEffect;

    private GameObject hitSmoke;
    private GameObject speedDown;
    private int speedDownCount;

    public void PlayGroundSmoke()
    {
        if (groundSmoke != null)
        {
            groundSmoke.Play();
        }
    }

    public void StopGroundSmoke()
    {
        if (groundSmoke != null)
        {
            groundSmoke.Stop();
        }
    }

    public void PlayJump()
    {
        if (jumpSmoke != null)
        {
            jumpSmoke.Play();
        }
    }

    public void PlayAirJump()
    {
        if (airJumpSmoke != null)
        {
            airJumpSmoke.Play();
        }
    }

    public void PlayAddSta()
    {
        if (addStaEffect != null)
        {
            addStaEffect.Play();
        }
    }

    public void PlayHitSmoke()
    {
        if (hitSmoke == null)
        {
            hitSmoke = AttachEffect(HIT_SMOKE);
        }
    }

    public void StopHitSmoke()
    {
        if (hitSmoke != null)
        {
            Destroy(hitSmoke);
            hitSmoke = null;
        }
    }

    // several slowing effects can overlap: the cloud stays until the last one stops
    public void PlaySpeedDown()
    {
        speedDownCount++;
        if (speedDown == null)
        {
            speedDown = AttachEffect(SPEED_DOWN);
        }
    }

    public void StopSpeedDown()
    {
        if (speedDownCount > 0)
        {
            speedDownCount--;
        }
        if (speedDownCount == 0 && speedDown != null)
        {
            Destroy(speedDown);
            speedDown = null;
        }
    }

    public void PlaySpecailTerr()
    {
        GameObject effect = AttachEffect(SPECAIL_TERR);
        effect.AddComponent<AutoDestroy>().destroyDealyTime = ONE_SHOT_TIME;
    }

    GameObject AttachEffect(string path)
    {
        GameObject effect = Resources.Load<GameObject>(path).Clone();
        effect.setParent(cachedTransform, 1f);
        effect.transform.localPosition = Vector3.zero;
        return effect;
    }
}
