using UnityEngine;
using RalbeTia.GameConfig;

/// <summary>
/// The speech bubble of a hero in a level (prefab "AIBubbleDialog", popped by TrigToBubbleDialog outside the menu
/// stack): it stays over the hero's head and shows one line of a story dialog (story config: dialogIndex, line
/// textIndex) until its time is over.
/// </summary>
public class AIBubbleDialog : WidgetFollowTarget
{
    public UILabel content;

    private Hero hero;

    public void Init(Hero hero, string dialogIndex, int textIndex)
    {
        this.hero = hero;
        content.text = StoryConfig.Instance[dialogIndex].Text[textIndex];
    }

    public void ShowImmediately(float lastTime)
    {
        cachedGameObject.SetActive(true);
        Target = hero.currentView.ShieldHolder;
        CancelInvoke("DestroyObject");
        Invoke("DestroyObject", lastTime);
    }
}
