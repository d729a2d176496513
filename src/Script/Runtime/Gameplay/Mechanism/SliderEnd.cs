/*
 * End of a slide track. Heroes that SliderBegin registered are taken off the slider when they
 * enter this trigger, through their SlideTrackEffect if they have one, and an end-slider event is
 * posted.
 */
using System;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;

public class SliderEnd : SparkBehaviour
{
    List<Hero> beginHeros = new List<Hero>();

    public static object EVENT_END_SLIDER = new object();

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero != null)
        {
            // Heroes that never started at the matching begin are ignored.
            if (beginHeros.Contains(hero))
            {
                GetOffSlider(hero);
            }
        }
    }

    public void OnHeroReachBegin(Hero hero)
    {
        // The check keeps each hero listed only once.
        if (!beginHeros.Contains(hero))
        {
            beginHeros.Add(hero);
        }
    }

    void GetOffSlider(Hero hero)
    {
        SlideTrackEffect effect = hero.GetComponent<SlideTrackEffect>();

        if (effect != null)
        {
            effect.GetOffSlider();
        }
        beginHeros.Remove(hero);

        this.PostEvent(EVENT_END_SLIDER, "onEndSlider", hero);
    }
}
