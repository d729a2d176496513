/*
 * Turns battle notifications into a queued kill feed shown on KoBar. Awake caches the
 * DisFightInformation on KoBar, creates the queue and registers for effect and hero-caught
 * notifications. Each handler builds a KillInfoData with names, colors and icons for both heroes
 * and hands it to CheckFightInformation. That method queues the entry and starts the display
 * coroutine only when none is running, which isDisOver tracks.
 */
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Collections;
using UnityEngine;
using RalbeTia.PageParam;

public class KillerInfomation : SparkBehaviour
{

    public Queue<KillInfoData> KillInfos;

    DisFightInformation DisFightInfo;

    public GameObject KoBar ;

    /// <summary>
    /// True while no display coroutine runs. It is cleared when one starts and set again only when
    /// the queue stays empty at the end.
    /// </summary>
    bool isDisOver = true;
    public class KillInfoData
    {
        public string attackName;
        public string killedName;
        public Color attackNameColor;
        public Color killedNameColor;
        public Sprite attackImg;
        public Sprite killedImg;
        /// <summary>
        /// True for kills and false for catches; passed through to DisFightInformation.SetValue.
        /// </summary>
        public bool isKilled;
    }
    
    void Awake()
    {
        DisFightInfo = KoBar.GetComponent<DisFightInformation>();
        KillInfos = new Queue<KillInfoData>();

        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
        SparkNotification.Instance.AddListener(this, EvtType.OnHeroCatched);
    }

    public void onEffectAdd(SparkEvent e)
    {
        // Only deaths where the player is the target or the owner are reported, and entries
        // without an owner are dropped.
        DebuffEffectData data = (DebuffEffectData)e.arg;
        if (data.owner == null)
            return;
        if (data.target is Player || data.owner is Player)
        {
            if (data.isDie)
            {
                KillerInfomation.KillInfoData fightInfomation = new KillInfoData()
                {
                    attackName = GetHeroName(data.owner),
                    attackNameColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(data.owner),
                    killedNameColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(data.target),

                    killedName = GetHeroName(data.target),
                    attackImg = GetHeroIcon(data.owner),
                    killedImg = GetHeroIcon(data.target),
                    isKilled = true
                };
                CheckFightInformation(fightInfomation);
            }
        }
    }

	public void OnHeroCatched(SparkEvent e)
	{
		// The caught hero arrives as the argument and the catcher's EscapeBlackMan as the sender;
		// that object's Hero component is the catcher.
		Hero beCatch = (Hero)e.arg;
        EscapeBlackMan mEX = (EscapeBlackMan)e.sender;
		Hero cather = mEX.GetComponent<Hero>();

        KillerInfomation.KillInfoData fightInfomation = new KillInfoData()
        {
            attackName = GetHeroName(cather),
            attackNameColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(cather),
            killedNameColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(beCatch),

            killedName = GetHeroName(beCatch),
            attackImg = GetHeroIcon(cather),
            killedImg = GetHeroIcon(beCatch),
            isKilled = false
        };
        CheckFightInformation(fightInfomation);
	}

    /// <summary>
    /// The local player uses the account name, AI heroes use their AI name, and other heroes are
    /// matched by player id in the PVP list. There the last match wins, and no match leaves an
    /// empty name. Names longer than five characters are cut, so "Shadowfax" becomes "Shado".
    /// </summary>
    private string GetHeroName(Hero hero)
    {
        string getName = string.Empty;
        if (hero is Player)
        {
            getName = UserData.Instance.name;
        }
        else if (hero is AI)
        {
            getName = ((AI)hero).AIName;
        }
        else
        {
            long id = SparkSingleton<ClientBattleManager>.Instance.GetPlayerId(hero);
            AccountWaitInfo[] heroInfos = SparkSingleton<ClientBattleManager>.Instance.PVPHeroInfo;
            for (int i = 0; i < heroInfos.Length; i++)
            {
                if ((long)heroInfos[i].id == id)
                {
                    getName = heroInfos[i].name;
                }
            }
        }
        if (getName.Length > 5)
        {
            return getName.Substring(0, 5);
        }
        return getName;
    }

    private Sprite GetHeroIcon(Hero hero)
    {
        string prefabName;
        if (hero is AI)
        {
            prefabName = HeroConfigData.GetHeroView(((AI)hero).AIView);
        }
        else
        {
            prefabName = HeroConfigData.Instance.GetHeroViewName(hero.heroAttr.HeroConfigId, 1);
        }
        // Heroes flagged IsBlackMan always get the same fixed icon, whatever their own view.
        if (hero.IsBlackMan)
        {
            prefabName = "BlackMan_1";
        }
        return SparkSingleton<PreLoadManager>.Instance.GetHeroRunProgIcon(prefabName);
    }

    private void CheckFightInformation(KillInfoData data)
    {
        KillInfos.Enqueue(data);
        if (isDisOver)
        {
            StartCoroutine(CheckIsNull());
            // canOut is held false while entries are being shown and set back to true only when
            // the queue runs dry.
            DisFightInfo.canOut = false;
            isDisOver = false;
        }
    }

    /// <summary>
    /// Shows each queued entry for two seconds. After the last one it waits one more second and
    /// resumes if a new entry arrived meanwhile; otherwise it re-enables the bar's exit, calls
    /// JustOut, hides KoBar and ends. Between entries the bar is hidden and then shown again at the
    /// top of the loop, in the same frame.
    /// </summary>
    IEnumerator CheckIsNull()
    {
        while (KillInfos.Count != 0)
        {
            KoBar.SetActive(true);
            KillInfoData data = KillInfos.Dequeue();
            DisFightInfo.SetValue(data.attackName, data.killedName, data.attackImg, data.killedImg, data.attackNameColor, data.killedNameColor, data.isKilled);

            yield return new WaitForSeconds(2.0f);
            if (KillInfos.Count == 0)
            {
                yield return new WaitForSeconds(1.0f);
                if (KillInfos.Count != 0)
                    continue;
                DisFightInfo.canOut = true;
                DisFightInfo.JustOut();
                isDisOver = true; 
                KoBar.SetActive(false);
                break;
            }
            KoBar.SetActive(false);
        }
    }
}
