/*
 * Shows one level entry on the level-select map and handles its selection and star-reward
 * animation. ShowLevelItem uses the level's stage config and saved record to draw the special-loot
 * icon, the lock or colour state, the stars and the best-level badge. Normal and hard mode use
 * separate progress values and star rules. OnClickLevelItem clears the highlight on every entry of
 * every sibling map, highlights this one, and passes targetLevel to the parent menu logic and
 * data. StarTweenToBox plays the stars flying into the star box one after another, then picks the
 * box animation from the map's star total.
 */
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class LevelSelectItem : MonoBehaviour
{
    public UI2DSprite levelIcon;
    public GameObject stars;
    public GameObject greyStar;
    public GameObject onLock;
    public GameObject onClick;
    public GameObject onClick2;
    //关卡列表的点
    public GameObject dotList;
    public GameObject map;
    public GameObject normalBest;
    public GameObject hardBest;
    public GameObject completeStarPre;
    public int targetLevel = -1;

    //粒子飞行的时间间隔
    float timeDes = 0.05f;
    public void ShowLevelItem(int level)
    {
        // Stored so that clicks and the star animation know which level this entry shows.
        targetLevel = level;
        OneStageConfig stageConfig = StageConfig.Instance.getConfig(level);
        var itemRootId = (UserConfig.Instance.IsOnlyHardMode) ? stageConfig.hardMode[0] : stageConfig.mainTask[0];
        LevelData levelData = UserData.Instance.GetLevelData(level);
        // An empty record stands in for an unplayed level, so the star checks below never read
        // null.
        levelData = levelData == null ? new LevelData { task0 = false, task1 = false, task2 = false, easyStar = 0 } : levelData;

        // Clears any icon left from an earlier call so that repeated calls do not stack icons.
        levelIcon.gameObject.transform.DestroyAllChildren();

        if (UserConfig.Instance.IsNormalMode)
        {
            // In normal mode the first special-loot item is shown only on levels not yet passed
            // (the best level or later).
            if (stageConfig.speLoot.Count != 0 && level >= UserData.Instance.bestLevel)
            {
                levelIcon.gameObject.SetActive(true);
                var itemPrefab = ItemConfig.Instance.GetItemIconPrefab(stageConfig.speLoot[0].ToString());
                itemPrefab.setParent(levelIcon.gameObject.transform);
                itemPrefab.transform.localPosition = new Vector3(0, 6, 0);
            }
            else
            {
                levelIcon.gameObject.SetActive(false);
            }

            greyStar.SetActive(false);

            if (UserData.Instance.bestLevel >= level)
            {
                gameObject.BeColours();
                stars.SetActive(false);
                onLock.SetActive(false);
                for (int i = 0; i < 3; i++)
                {
                    //简单难度下星星只占用easyStar
                    var star = stars.FindDescendant("star" + i);
                    // In normal mode, children are switched on according to easyStar, but the
                    // stars container itself is hidden above.
                    star.SetActive(i < levelData.easyStar);
                }
                gameObject.transform.FindChild("dotList").gameObject.SetActive(true);
            }
            else
            {
                gameObject.BeGray(true);
                gameObject.transform.FindChild("dotList").gameObject.SetActive(false);
                onLock.SetActive(true);
                stars.SetActive(false);
            }

            // The current best level shows the normal badge and hides its dot list.
            if (UserData.Instance.bestLevel == level)
            {
                normalBest.BeColours();
                hardBest.BeColours();
                normalBest.SetActive(true);
                hardBest.SetActive(false);
                gameObject.transform.FindChild("dotList").gameObject.SetActive(false);
            }
            else
            {
                normalBest.SetActive(false);
                hardBest.SetActive(false);

            }
        }
        else
        {
            // Hard mode needs a second special-loot entry and shows that one.
            if (stageConfig.speLoot.Count > 1 && level >= UserData.Instance.starBestLevel)
            {
                levelIcon.gameObject.SetActive(true);
                var itemPrefab = ItemConfig.Instance.GetItemIconPrefab(stageConfig.speLoot[1].ToString());
                itemPrefab.setParent(levelIcon.gameObject.transform);
                itemPrefab.transform.localPosition = new Vector3(0, 6, 0);
            }
            else
            {
                levelIcon.gameObject.SetActive(false);

            }
            greyStar.SetActive(true);

            if (UserData.Instance.starBestLevel >= level)
            {
                gameObject.BeColours();
                stars.SetActive(true);
                onLock.SetActive(false);
                // Hard mode shows one star for each completed task flag.
                stars.FindDescendant("star0").SetActive(levelData.task0);
                stars.FindDescendant("star1").SetActive(levelData.task1);
                stars.FindDescendant("star2").SetActive(levelData.task2);
                gameObject.transform.FindChild("dotList").gameObject.SetActive(true);
            }
            else
            {
                gameObject.BeGray(true);
                gameObject.transform.FindChild("dotList").gameObject.SetActive(false);
                onLock.SetActive(true);
                stars.SetActive(false);
            }

            if (UserData.Instance.starBestLevel == level)
            {
                normalBest.BeColours();
                hardBest.BeColours();
                normalBest.SetActive(false);
                hardBest.SetActive(true);
                gameObject.transform.FindChild("dotList").gameObject.SetActive(false);
            }
            else
            {
                normalBest.SetActive(false);
                hardBest.SetActive(false);
            }
        }
    }

    public void OnClickLevelItem()
    {
        // Each sibling of map is expected to have a levelList whose children have onClick and
        // onClick2 objects.
        for (int mapIndex = map.transform.parent.childCount, i = 0; i < mapIndex; i++)
        {
            Transform transform = map.transform.parent.GetChild(i).FindChild("levelList");
            for (int j = 0; j < transform.childCount; j++)
            {
                transform.GetChild(j).FindChild("onClick").gameObject.SetActive(false);
                transform.GetChild(j).FindChild("onClick2").gameObject.SetActive(false);
            }
        }
        // onClick marks a selection in normal mode and onClick2 in hard mode.
        onClick.SetActive(UserConfig.Instance.IsNormalMode);
        onClick2.SetActive(!UserConfig.Instance.IsNormalMode);
        map.GetComponentInParent<LevelSelectMenuLogic>().SetLevelBaseInfo(targetLevel);
        map.GetComponentInParent<LevelSelectData>().targetLevelIndex = targetLevel;

        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
    }

    public IEnumerator StarTweenToBox(List<bool> tasks)
    {
        yield return new WaitForSeconds(0.5f);
        // The fly animation only runs in only-hard mode. After the first wait, nothing else
        // happens in other modes.
        if (UserConfig.Instance.IsOnlyHardMode)
        {
            var starBox = gameObject.GetComponentInParent<LevelSelectMenuLogic>().container.FindChild("LevelInfomation/StarBox");
            if (tasks[0])
            {
                StartCoroutine(StarAnimation("star0", starBox));
                // Each star starts timeDes (0.05 s) after the one before.
                yield return new WaitForSeconds(timeDes);
            }
            if (tasks[1])
            {
                StartCoroutine(StarAnimation("star1", starBox));
                yield return new WaitForSeconds(timeDes);
            }
            if (tasks[2])
            {
                StartCoroutine(StarAnimation("star2", starBox));
            }
            LevelSelectMenuLogic.completeLevelTask = null;
            // Waits for the flight plus one second. StarAnimation sets AnimationTime to 1.0, so
            // the wait is 2 s when any star flew.
            yield return new WaitForSeconds(StarFlyAnimation.AnimationTime + 1.0f);
            // A map holding 15 stars, or no target level, plays the StarBox clip. Otherwise starin
            // plays.
            if (targetLevel != -1 && gameObject.GetComponentInParent<LevelSelectData>().GetCurrentMapStarCount(targetLevel / 10) != 15)
            {
                starBox.FindChild("StarBox").GetComponent<Animator>().enabled = true;
                starBox.FindChild("StarBox").GetComponent<Animator>().Play("starin");
            }
            else
            {
                starBox.FindChild("StarBox").GetComponent<Animator>().enabled = true;
                starBox.FindChild("StarBox").GetComponent<Animator>().Play("StarBox");
            }

        }
        yield return null;
    }

    private IEnumerator StarAnimation(string starName, GameObject starBox)
    {
        StarFlyAnimation.AnimationTime = 1.0f;
        var completeStar = completeStarPre.Clone();
        // The clone is first put under the star, then moved under LevelInfomation.
        // Transform.SetParent keeps its world position, so it can fly outside the star's hierarchy
        // starting from the star.
        completeStar.setParent(stars.FindChild(starName).transform);
        stars.FindChild(starName).gameObject.SetActive(true);
        completeStar.transform.SetParent(this.gameObject.GetComponentInParent<LevelSelectMenuLogic>().container.FindChild("LevelInfomation").transform);
        completeStar.SetActive(true);
        completeStar.GetComponent<StarFlyAnimation>().Init(starBox.transform.localPosition);
        yield return null;
    }


}
