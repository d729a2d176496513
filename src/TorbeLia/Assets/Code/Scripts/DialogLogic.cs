/*
 * Shows a dialog for the first guide in condtionId that GuideManager reports as met, two seconds
 * after Start and again whenever one of those guides' conditions changes. The chosen guide script
 * supplies the text and, when this object is clicked, opens its target menu. HideDialog hides the
 * panel and removes the click handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;

public class DialogLogic : SparkBehaviour 
{

    public UILabel text;
    private GuideConditionBase Comp;
    public Transform dialogContain;

    GuideManager.GuideId[] condtionId = new[]
                                {
            GuideManager.GuideId.EquipGet1,
            GuideManager.GuideId.HeroUpgrade1,
            GuideManager.GuideId.PetUpgrade1,
            GuideManager.GuideId.PropUnlock,
                                };

	// Use this for initialization
	public void Start () 
    {
        dialogContain.gameObject.SetActive(false);
        // The coroutine runs on the UIManager singleton, so its lifetime is tied to UIManager
        // rather than to this object.
        SparkSingleton<UIManager>.Instance.StartCoroutine(DelayShowDialog());
        // Subscribes to condition-change events; OnCondtionChange only reacts to ids in
        // condtionId.
        SparkNotification.Instance.AddListener(this, GuideManager.EVT_CONDTION_CHANGE);
	}

    IEnumerator DelayShowDialog()
    {
        yield return new WaitForSeconds(2f);
        ShowDialog();
    }
    void ShowDialog()
    {
        GuideConditionBase target = null;
        // Array order sets priority: the first met condition wins, even if later ones are also
        // met.
        for (int i=0;i<condtionId.Length;i++)
        {
            if(SparkSingleton<GuideManager>.Instance.IsGuideMeet(condtionId[i]))
            {
                target = SparkSingleton<GuideManager>.Instance.GetGuideScript(condtionId[i]);
                break;
            }
        }
        // When no listed condition is met, the dialog stays hidden and Comp keeps its previous
        // value.
        if(target == null)
        {
            dialogContain.gameObject.SetActive(false);
            return;
        }
        dialogContain.gameObject.SetActive(true);
        Comp = target;
        text.text = Comp.ShowDialogText();
        // The click handler goes on this object itself and replaces any earlier handler.
        UIEventListener listener = UIEventListener.Get(cachedGameObject);
        listener.onClick = popTarget;
    }
    void popTarget(GameObject btn)
    {
        // Comp is assigned only in ShowDialog, when a met condition was found.
        Comp.PopTargetMenu();
    }

    public void HideDialog()
    {
        dialogContain.gameObject.SetActive(false);
        UIEventListener listener = UIEventListener.Get(cachedGameObject);
        // Clearing onClick stops a hidden dialog from still opening the last target.
        listener.onClick = null;
    }

    public void OnCondtionChange(SparkEvent e)
    {
        // The event argument is cast directly to CondtionChangeData, so the payload must be that
        // type.
        GuideManager.CondtionChangeData arg = (GuideManager.CondtionChangeData)e.arg;
        if (IsDialogCondtion(arg.id))
        {
            ShowDialog();
        }
    }

    bool IsDialogCondtion(GuideManager.GuideId id)
    {
        for (int i=0;i<condtionId.Length;i++)
        {
            if(condtionId[i] == id)
            {
                return true;
            }
        }
        return false;
    }
    
}
