/*
 * Turns 2D trigger contacts into callbacks, but only for objects that carry both Hero and
 * EscapeRunner. This instance's trigger type picks the callback: entering fires WatchIn, TrackIn
 * or Catched, and leaving fires TrackOut or WatchOut.
 */
using UnityEngine;

public class BlackManTrigger : MonoBehaviour
{
    public enum TriggerType
    {
        WatchIn,
        WatchOut,
        TrackIn,
        TrackOut,
        Catched
    }

    /// <summary>
    /// Each trigger instance has a single type, so at most one callback runs per contact. A type
    /// whose callback is unassigned does nothing.
    /// </summary>
    public TriggerType trigerType = TriggerType.WatchIn;
    public System.Action<Hero> onHeroWatchIn;
    public System.Action<Hero> onHeroWatchOut;
    public System.Action<Hero> onHeroTrackIn;
    public System.Action<Hero> onHeroTrackOut;
    public System.Action<Hero> onHeroCatched;

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        // if not escaper,then return
        if (hero.GetComponent<EscapeRunner>() == null)
        {
            return;
        }

        // Only the enter-side types are checked here, so a WatchOut or TrackOut trigger reacts
        // only in OnTriggerExit2D.
        if (trigerType == TriggerType.WatchIn &&
             onHeroWatchIn != null)
        {
            onHeroWatchIn(hero);
        }

        if (trigerType == TriggerType.TrackIn &&
             onHeroTrackIn != null)
        {
            onHeroTrackIn(hero);
        }

        if (trigerType == TriggerType.Catched && onHeroCatched != null)
        {
            onHeroCatched(hero);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        // if not escaper,then return
        if (hero.GetComponent<EscapeRunner>() == null)
        {
            return;
        }

        if (trigerType == TriggerType.TrackOut &&
             onHeroTrackOut != null)
        {
            onHeroTrackOut(hero);
        }
        if (trigerType == TriggerType.WatchOut &&
             onHeroWatchOut != null)
        {
            onHeroWatchOut(hero);
        }
    }
}
