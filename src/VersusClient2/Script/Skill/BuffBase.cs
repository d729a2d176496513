using UnityEngine;
using System.Collections;

/// <summary>
/// Lifecycle: Start checks applicability, runs onAdd and counts down the Duration. Destruction then
/// calls onRemove, or onCancel if cancelAdd is set.
/// </summary>
public class BuffBase : SparkBehaviour
{
    protected Hero owner;

    protected bool cancelAdd = false;

    // Use this for initialization
    void Start()
    {
        // The buff must be on the affected hero's own GameObject.
        owner = GetComponent<Hero>();
        // A rejected buff destroys itself with cancelAdd set, so onCancel runs, never onRemove.
        if (checkApplicable(this.cachedGameObject))
        {
            onAdd();
            StartCoroutine(removeCoroutine());
        }
        else
        {
            cancelAdd = true;
            Destroy(this);
        }
    }

    /// <summary>
    /// Counts down in whole ticks, so Duration 2.5 ends after 3 s. Raising Duration meanwhile
    /// extends the buff.
    /// </summary>
    IEnumerator removeCoroutine()
    {
        while (this.Duration > 0)
        {
            yield return new WaitForSeconds(tick);
            this.Duration -= tick;
        }
        RemoveMe();
    }

    /// <summary>
    /// Every destruction path ends here; cancelAdd at that moment picks onRemove or onCancel.
    /// </summary>
    void OnDestroy()
    {
        if (!cancelAdd)
        {
            onRemove();
        }
        else
        {
            onCancel();
        }
    }

    /// <summary>
    /// Normal expiry: onRemove runs.
    /// </summary>
    protected void RemoveMe()
    {
        cancelAdd = false;
        Destroy(this);
    }

    /// <summary>
    /// Removal by exclusion or stacking: onCancel runs instead of onRemove.
    /// </summary>
    public void CancelMe()
    {
        cancelAdd = true;
        Destroy(this);
    }

    /// <summary>
    /// By default any ShieldEffect1 on the target or its children blocks every buff.
    /// </summary>
    public virtual bool checkApplicable(GameObject target)
    {
        if (target.GetComponentInChildren<ShieldEffect1>() != null)
        {
            Debug.Log("target is protected by shield.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Countdown step in seconds.
    /// </summary>
    protected float tick = 1.0f;


    #region Buff attributes setting

    public virtual bool Enabled
    {
        get;
        set;
    }

    /// <summary>
    /// The priority is used to determine which Buff should be remained when multiple buff with same type exist.
    /// </summary>
    public virtual int Priority
    {
        get;
        set;
    }

    public BuffBase()
    {
    }

    /// <summary>
    /// Default 1 s; subclasses set their own in the constructor or in onAdd.
    /// </summary>
    float _duration = 1.0f;
    /// <summary>
    /// Duration of buff, unit in second.
    /// </summary>
    public virtual float Duration
    {
        get
        {
            return _duration;
        }

        set
        {
            _duration = value;
        }
    }

    public virtual void onAdd()
    {

    }

    public virtual void onRemove()
    {

    }

    /// <summary>
    /// Called when the buff is removed by exclusion.
    /// </summary>
    public virtual void onCancel()
    {

    }
    #endregion

}
