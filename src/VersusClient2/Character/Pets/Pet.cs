/*
 * Base for pets: setting Master makes the PetMotor follow that hero and moves the pet onto it, and
 * subclasses define castSkill.
 */
using UnityEngine;

public abstract class Pet : SparkBehaviour
{
    protected Hero _master;
    public virtual Hero Master
    {
        get
        {
            return _master;
        }
        set
        {
            _master = value;
            this.GetComponent<PetMotor>().followTarget = _master;
            this.cachedTransform.position = _master.cachedTransform.position;
        }
    }

    public abstract void castSkill();
}
