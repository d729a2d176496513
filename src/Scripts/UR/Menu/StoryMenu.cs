/*
 * Plays the story that StoryConfig holds for a given id, one page at a time. Each page has a
 * speaker name, a front-view portrait prefab and typewriter text. The parallel lists HeroName,
 * HeroImg, Text, Postion and HeroAnim are read at the same index, and HeroName sets the page
 * count. Once a page has finished typing, it advances after three real seconds unless the mask is
 * clicked first. A click on the mask completes the typing if it is still running, and otherwise
 * advances to the next page. After the last page, the menu closes, restores time scale, saves the
 * id into LocalStoryConfig, sets isFinish for IsEventFinished and calls the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class StoryMenu : MenuBase,IWaitEvent
{
    const int HERO_NPC_1 = 999;
    const int HERO_NPC_2 = 998;
    /// <summary>
    /// A HeroName entry equal to this shows the player's own name. Its portrait path becomes "img",
    /// then the current hero's ani value, then the page's HeroImg entry.
    /// </summary>
    const string HERO_USERDATA = "0";

    /// <summary>
    /// 剧情界面
    /// </summary>
    /// 
    public UILabel TxtHeroName;
    public Transform HeroImgHolder;
    public UILabel content;
    public Transform container;
    public Transform arrowBtn;
    public GameObject mask;

    public System.Action ShowFinish;

    /// <summary>
    /// When false, a mask click completes the typing instead of advancing.
    /// </summary>
    bool IsOneDialogShowFinish = false;
    int currentShowIndex = 0;
    RalbeTia.GameConfig.Story AllStory;
    int ShowId;
    GameObject heroFront;
    

    bool isFinish = false;

    public override void onStart()
    {
        base.onStart();
        arrowBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// 剧情开始
    /// </summary>
    /// <param name="StoryId">剧情ID</param>
    /// <param name="showFinish">剧情结束之后要回调什么</param>
    public void BeginStory(int StoryId,System.Action showFinish)
    {
        isFinish = false;
        ShowId = StoryId;
        AllStory = StoryConfig.Instance[StoryId.ToString()];
        if(AllStory.PauseGame)
        {
            // Time stays frozen until the last page, which sets timeScale back to 1 whether or not
            // it was paused.
            Time.timeScale = 0;
        }
        mask.SetActive(AllStory.IsBG);
        currentShowIndex = 0;
        string herName;
        string herImgPath;
        if(AllStory.HeroName[0]==HERO_USERDATA)
        {
            herName = UserData.Instance.name;
            herImgPath = "img"+HeroConfigData.Instance.GetOneHeroSpecData(UserData.Instance.currentHeroCfg).ani+AllStory.HeroImg[0];
        }
        else
        {
            herName = AllStory.HeroName[0];
            herImgPath = AllStory.HeroImg[0];
        }
        ShowDialog(herName,herImgPath, AllStory.Text[0], AllStory.Postion[0],AllStory.HeroAnim[0]);

        this.ShowFinish = showFinish;
    }


    /// <summary>
    /// 剧情单页显示完毕
    /// </summary>
    public void OneDialogShowFinish()
    {
        arrowBtn.gameObject.SetActive(true);
        IsOneDialogShowFinish = true;
        // Started by name so that OnClick can stop it with the same string.
        StartCoroutine("AutoShowNext");
    }

    IEnumerator AutoShowNext()
    {
        //尴尬 not support wait for seconds realtime
        float endTime = Time.realtimeSinceStartup + 3.0f;
        // Real time is used because a scaled wait would never end while timeScale is 0.
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
        }
        PopNextDialog();
    }

    void ShowDialog(string name,string img,string text,int postion,string heroAnim)
    {
        TypewriterEffect _c = content.GetComponent<TypewriterEffect>();
        arrowBtn.gameObject.SetActive(false);
        AdjustDialogPos(postion);


        if(heroFront!=null)
        {
            // The previous portrait clone is removed before the field is reused for the next
            // prefab.
            GameObject.DestroyImmediate(heroFront);
        }

        // If no prefab exists at this path, the page shows no portrait.
        heroFront = Resources.Load<GameObject>("Client/Character/FrontView/" + img);

        if (heroFront != null)
        {
            heroFront = heroFront.Clone();
            heroFront.setParent(HeroImgHolder, 1);
            Animator ani = heroFront.GetComponentInChildren<Animator>();
            if(ani != null)
            {
                ani.Play(heroAnim);
            }
            HeroImgHolder.GetComponent<SpineWidget>().UpdateWidget();
        }

        TxtHeroName.text = name;
        content.text = text;
        // Typing restarts for the new text, and the flag is cleared so the next click completes
        // it.
        _c.ResetToBeginning();
        IsOneDialogShowFinish = false;
    }


    private void AdjustDialogPos(int postion)
    {
        // 0 gives normal scale and 1 mirrors the container and both labels horizontally. Any other
        // value keeps the current scale.
        if(postion==0)
        {
            this.container.localScale = Vector3.one;
            this.content.transform.localScale = Vector3.one;
            this.TxtHeroName.transform.localScale = Vector3.one;
        }
        if(postion==1)
        {
            this.container.localScale = new Vector3(-1, 1, 1);
            this.content.transform.localScale = new Vector3(-1, 1, 1);
            this.TxtHeroName.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch(btn.name)
        {
            case "mask":
                // The pending auto-advance is cancelled so the page does not advance twice.
                StopCoroutine("AutoShowNext");
                PopNextDialog();
                break;
            default:
                break;
        }
    }

    void PopNextDialog()
    {
        if (!IsOneDialogShowFinish)
        {
            TypewriterEffect _c = content.GetComponent<TypewriterEffect>();
            _c.Finish();
        }
        else
        {
            currentShowIndex++;
            // Example: with 3 pages, the index rising to 3 gives 3 + 1 > 3, so the story ends.
            if (currentShowIndex + 1 > AllStory.HeroName.Count)
            {
                unpopMe();
                Time.timeScale = 1;
                LocalStoryConfig.Instance.StoryIds.Add(ShowId);
                LocalStoryConfig.Instance.LocalSave();
                isFinish = true;
                if(ShowFinish!=null)
                {
                    ShowFinish();
                }
            }
            else
            {
                string herName;
                string herImgPath;
                if (AllStory.HeroName[currentShowIndex] == HERO_USERDATA)
                {
                    herName = UserData.Instance.name;
                    herImgPath = "img" + HeroConfigData.Instance.GetOneHeroSpecData(UserData.Instance.currentHeroCfg).ani + AllStory.HeroImg[currentShowIndex];
                }
                else
                {
                    herName = AllStory.HeroName[currentShowIndex];
                    herImgPath = AllStory.HeroImg[currentShowIndex];
                }
                ShowDialog(herName, herImgPath, AllStory.Text[currentShowIndex], AllStory.Postion[currentShowIndex], AllStory.HeroAnim[currentShowIndex]);
            }

        }
    }

    public bool IsEventFinished(object evt)
    {
        return isFinish;
    }
}
