/*
 * Forwards trigger contacts from one drop to its OilField. Each Hero entering or leaving this
 * drop's 2D trigger is reported to the field set through setOilField, and Start nudges the first
 * child upward by a small random offset.
 */
using UnityEngine;

public class OilDrop : SparkBehaviour
{
	public OilField of;

    // Use this for initialization
    void Start()
    {
        setRandomDepth();
    }
      
    public void setOilField(OilField of)
    {
        this.of = of;
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        var hero = other.GetComponent<Hero>();
        if (hero != null)
        {
            of.onHeroEnter(hero.cachedTransform.position, hero);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        var hero = other.GetComponent<Hero>();
        if (hero != null)
        {
			of.onHeroExit(hero);
        }
    }
    
    
	public void setRandomDepth()
	{
       var transform = cachedTransform.GetChild(0);
	
		// The offset is NextDouble() times 0.1, so it lies between 0 and 0.1 units along the
		// child's local y.
		transform.Translate(0,(float)SparkRandom.Random.NextDouble()*0.1f,0);
	}
}
