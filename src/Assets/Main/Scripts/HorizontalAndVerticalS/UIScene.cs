/*
 * Controls the 3D scene behind the UI: a camera that moves between preset positions, anchors for
 * the main player, main pet and multiplayer characters, and one shared level-up effect. Start
 * caches the camera tweens and the character anchors, and CamToPosition and the show and hide
 * methods rely on that. Character models are loaded from Resources by name and cloned under their
 * anchors. The view-name properties record what is shown, so showMainPet skips reloading the same
 * pet.
 */
using UnityEngine;
using RalbeTia.Models;
using System.Collections;
using Spark;

public class UIScene : SparkSingleton<UIScene>
{
    Transform _camTrans;
    /// <summary>
    /// Found lazily under a child named Camera and then cached.
    /// </summary>
    Transform camTrans
    {
        get
        {
            if (_camTrans == null)
            {
                _camTrans = cachedGameObject.FindChild("Camera").transform;
            }
            return _camTrans;
        }
    }

    public string MainPlayerViewName
    {
        get;
        set;
    }

    public string MainPetViewName
    {
        get;
        set;
    }

    public Transform[] CamPosTrans;
    public GameObject MainPlayerTrans;
    public GameObject MainPetTrans;
    public Transform[] MultiPlayerTrans;
    public GameObject scene;

    private TweenPosition[] camTweens;
    private int currentCamPos = -1;

    public GameObject mLevelUpEffect;
    Transform mainPlayerParentTrans;
    Transform mainPetParentTrans;

    public void setSceneActive(bool active)
    {
        scene.SetActive(active);
    }

    void Start()
    {
        camTweens = camTrans.GetComponents<TweenPosition>();

        mainPlayerParentTrans = cachedTransform.Find("CharPoint/MainPlayer");
        mainPetParentTrans = cachedTransform.Find("CharPoint/MainPet");

        showMainPlayer(RalbeTia.Models.UserData.Instance.GetCurrentHeroView());
    }

    public void CamToPosition(int pos)
    {
        // Requests for the current position are ignored; currentCamPos starts at -1, so the first
        // request always runs.
        if (currentCamPos != pos)
        {
            currentCamPos = pos;
            this.StartSparkCoroutine(Co_CamToPosition(pos));
        }
    }

    private IEnumerator Co_CamToPosition(int pos)
    {
        Vector3 targetPos = CamPosTrans[pos].transform.position;

        // The camera moves in two legs. The first goes to x halfway between its position and the
        // target, at the target's height and z -10. Once that tween finishes, the second goes on
        // to the target. This needs at least two TweenPosition components on the camera.
        camTweens[0].from = camTrans.position;
        camTweens[0].to = new Vector3((camTrans.position.x + targetPos.x) / 2, targetPos.y, -10);
        camTweens[0].ResetToBeginning();
        camTweens[0].PlayForward();
        yield return new WaitForAnimation(camTweens[0]);
        camTweens[1].from = camTrans.position;
        camTweens[1].to = targetPos;
        camTweens[1].ResetToBeginning();
        camTweens[1].PlayForward();
    }

    public void showLevelUpEffectHero()
    {
        // The single effect object is moved under whichever anchor levels up, then toggled off and
        // on so it replays from the start.
        mLevelUpEffect.setParent(mainPlayerParentTrans, 1.0f);
        mLevelUpEffect.SetActive(false);
        mLevelUpEffect.SetActive(true);
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.levelup);
    }

    public void showLevelUpEffectPet()
    {
        mLevelUpEffect.setParent(mainPetParentTrans, 1.0f);
        mLevelUpEffect.SetActive(false);
        mLevelUpEffect.SetActive(true);
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.levelup);
    }

    public void showMainPlayer( string name)
    {
    }

    public void showMainPet(string name)
    {
        if (MainPetViewName != name)
        {
            // The level-up effect may sit under the pet anchor, so it is moved back under the
            // scene root before that anchor's children are destroyed.
            mLevelUpEffect.transform.SetParent(cachedTransform);

            mainPetParentTrans.DestroyAllChildren();
            // The name is recorded even when no prefab loads, so the same name is not tried again.
            MainPetViewName = name;
            GameObject obj = Resources.Load<GameObject>("Client/Pet/" + name);
            if (obj != null)
            {
                GameObject newObj = obj.Clone();
                newObj.setParent(mainPetParentTrans, 1.0f);
            }
        }
    }

    public void hideMainPlayer()
    {
        // Only the anchor's first child is destroyed. The name is cleared so the next show call
        // reloads.
        if (mainPlayerParentTrans.childCount > 0)
        {
            Destroy(mainPlayerParentTrans.GetChild(0).gameObject);
            MainPlayerViewName = null;
        }
    }

    public void hideMainPet()
    {
        if (mainPetParentTrans.childCount > 0)
        {
            Destroy(mainPetParentTrans.GetChild(0).gameObject);
            MainPetViewName = null;
        }
    }

    public void showMultiPlayer(int index, string view)
    {
        // Multiplayer slots use the front-view prefab: a view "X" loads
        // Client/Character/FrontView/XFront.
        view += "Front";

        MultiPlayerTrans[index].DestroyAllChildren();
        var newObj = Resources.Load<GameObject>("Client/Character/FrontView/" + view).Clone();
        newObj.setParent(MultiPlayerTrans[index], 1.0f);
    }

    public void clearMultiPlayer()
    {
        foreach (var t in MultiPlayerTrans)
        {
            t.DestroyAllChildren();
        }
    }
}
