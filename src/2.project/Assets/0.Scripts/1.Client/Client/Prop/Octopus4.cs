/*
 * An Octopus variant that applies nothing itself and instead switches on a poison gas object,
 * handing it the owner, slow ratio and base attack. The gas applies the effect through
 * Octopus4Skill and hides again after 3 seconds. A hit while the gas shows only restarts that
 * 3-second timer. On the server the gas's child objects are switched off.
 */
using UnityEngine;

public class Octopus4 : Octopus1
{
    public Animator anim;
    public GameObject posionGas;
    bool IsGasShow = false;

    protected override void OctopusHit()
    {
        if (anim != null)
        {
            anim.Play("attack");
        }

        if (IsGasShow)
        {
            CancelInvoke("HideGas");
            Invoke("HideGas", 3f);
        }
        else
        {
            posionGas.SetActive(true);
            var script = posionGas.GetComponent<Octopus4Skill>();
            if (script != null)
            {
                script.Owner = owner;
                script.speedDownRation = speedDown.ration;
                script.StaAttackValue = StaAttackValue;
            }
            IsGasShow = true;
            Invoke("HideGas", 3f);

            if (SparkNetwork.isServer)
            {
                for (int i = 0; i < posionGas.transform.childCount; i++)
                {
                    posionGas.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Removes OctopusEffect4 from every hero the gas hit and empties its hit list before hiding
    /// it, so the next activation starts fresh.
    /// </summary>
    void HideGas()
    {
        IsGasShow = false;
        var script = posionGas.GetComponent<Octopus4Skill>();
        if (script != null)
        {
            script.ResetHitHero();
        }
        posionGas.SetActive(false);
    }

    /// <summary>
    /// The gas applies the effect, so the base per-hero effect is skipped; the base trigger still
    /// records the hero and calls OctopusHit.
    /// </summary>
    protected override void SetOctopusEffect(Hero hero)
    {
        return;
    }
}
