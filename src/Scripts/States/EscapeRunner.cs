/*
 * Tracks how far a hero has run through an escape level and converts that progress into a coin
 * count, plus any coins added on top. On the server, player heroes update from position-sync
 * callbacks, while AI heroes and clients poll the transform in a per-frame coroutine. Being caught
 * or finishing stops the coin updates and leads to a delayed or networked end of game. Track and
 * untrack calls drive the UI events, the eye effect and the minimap camera for the local player
 * only.
 */
using System.Collections;
using System.Linq;
using URProtoData;
using UnityEngine;

public class EscapeRunner : SparkBehaviour
{
    public const int ALL_COIN = 480;
    public static int[] Rank_Reward = new [] { 620, 270, 20 };

    private Vector3 startPos;
    private float levelDis;
    private float startPosx;

    public int coinGot;
    private int addedCoin;

    private float maxDis;
    private Hero attachHero;
    private GameObject blackManEye;
    public bool isCatched;
    public bool isFinishGame;

    public int KillBlackCount;
    public System.Collections.Generic.List<int> addItemExceptionalId = new System.Collections.Generic.List<int>();

    void Start()
    {
        // The start position and distances are set once here. Every later coin computation
        // measures x against startPosx.
        startPos = cachedTransform.position;
        attachHero = GetComponent<Hero>();

        if (SparkNetwork.isServer)
        {
            levelDis = attachHero.battleManager.serverBattleManger.TotalDistance;
            // startPosx is derived as the end point minus the total distance. For example, an end
            // point at 150 with a total of 100 gives startPosx 50 and levelDis 98 after the
            // subtraction below.
            startPosx = attachHero.battleManager.serverBattleManger.EndPointPos - levelDis;
            // Removing 2 means reaching levelDis, which counts as finishing, happens 2 units
            // before the actual end point.
            levelDis -= 2;
        }
        else
        {
            levelDis = SparkSingleton<ClientBattleManager>.Instance.LevelDistance;
            startPosx = SparkSingleton<ClientBattleManager>.Instance.MapStartPos;
            levelDis -= 2;
        }
        
        // Only one coin path runs per hero. Server-side player heroes use onServerSync, and every
        // other case uses the CalcCoin coroutine.
        if (SparkNetwork.isServer && !(attachHero is AI))
        {
            var bf = GetComponent<ServerSync>();
            if (bf != null)
                bf.onPosSync = onServerSync;
        }
        else
        {
            // The coroutine is started by name so that GameOver's StopCoroutine("CalcCoin") can
            // stop it.
            StartCoroutine("CalcCoin");
        }
        if (SparkNetwork.isServer && attachHero is AI)
        {
            attachHero.OnHeroPickUpProp = OnServerHeroPickUpProp;
        }

    }

    void OnServerHeroPickUpProp(PropBase prop)
    {
        if (prop is propMissileBase)
        {
            // Picks the AI hero flagged IsBlackMan as the missile's target. The missile is left
            // untouched when no such hero exists.
            var blackMan = attachHero.battleManager.Heros.SingleOrDefault(s => s.IsBlackMan && s is AI);
            if (blackMan != null)
            {
                (prop as propMissileBase).MissileTarget = blackMan;
            }
            
        }
    }

    void onServerSync(Vector3 pos)
    {
        if (isCatched)
            return;
        var currentDis = pos.x - startPosx;
        // maxDis only grows, so stepping backwards never reduces the coins earned.
        if (currentDis > maxDis)
        {
            maxDis = currentDis;
        }
        // For example, maxDis 49 with levelDis 98 gives 0.5, so 240 coins plus whatever AddCoin
        // contributed.
        var ration = maxDis / levelDis;
        coinGot = (int)(ration * ALL_COIN) + addedCoin;
        // Reaching the shortened distance caps coins at the full amount and ends the game for this
        // hero.
        if (currentDis >= levelDis)
        {
            coinGot = ALL_COIN + addedCoin;
            FinishGame();
        }
    }


    public void ServerCatched(int lostCoin)
    {
        isCatched = true;
        GameOver();
        if (!(attachHero is AI))
        {
            StartCoroutine(EarlyFinishGame());
        }
    }

    IEnumerator EarlyFinishGame()
    {
        // Server heroes wait 6 seconds in total and clients wait 4 before the hero is reported
        // finished. The -1 is passed where a finish value is expected.
        yield return new WaitForSeconds(4f);
        if (SparkNetwork.isServer)
        {
            yield return new WaitForSeconds(2f);
            attachHero.battleManager.serverBattleManger.HeroFinishGame(attachHero, -1);
        }
        else
        {
            SparkSingleton<PVELevelConfig>.Instance.SetCondtionFail();
            SparkSingleton<ClientBattleManager>.Instance.PlayerFinishGame(Player.Instance, -1);
        }
    }


    /// <summary>
    /// This is the client-side counterpart of ServerCatched. The UI, eye and camera cleanup apply
    /// only to the local Player.
    /// </summary>
    public void Catched(Hero target)
    {
        isCatched = true;
        GameOver();
        if (attachHero is Player)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OffBlackManTrack], target);


            if (blackManEye != null)
            {
                StartCoroutine(DestroyEye());
                // The Eyedie animation plays now, and DestroyEye removes the object one second
                // later so the animation can show.
                blackManEye.GetComponentInChildren<Animator>().Play("Eyedie");
            }

            this.PostEvent(EvtType.OnBlackManWatchOut, ClientBattleManager.Evt2String[EvtType.OnBlackManWatchOut],
                false);
            SparkSingleton<MiniCameraManager>.Instance.CancelRequest();
            if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
                StartCoroutine(EarlyFinishGame());
        }
    }

    public void GameOver()
    {
        StopCoroutine("CalcCoin");
    }

    IEnumerator CalcCoin()
    {
        // This local shadows the maxDis field, so the coroutine keeps its own furthest-progress
        // record separate from onServerSync.
        float maxDis = 0;
        while (true)
        {
            // Catching stops the loop here as well as through GameOver, so coin updates cease
            // either way.
            if (isCatched)
                yield break;
            var currentDis = cachedTransform.position.x - startPosx;
            if (currentDis > maxDis)
            {
                maxDis = currentDis;
            }
            var ration = maxDis / levelDis;
            coinGot = (int)(ration * ALL_COIN) + addedCoin;
            if (currentDis >= levelDis)
            {
                coinGot = ALL_COIN + addedCoin;
            }
            if (attachHero is Player)
            {
                this.PostEvent(EvtType.OnVictoryCoinChange, ClientBattleManager.Evt2String[EvtType.OnVictoryCoinChange],
                    coinGot);
            }

            yield return null;
        }
    }

    public void AddCoin(int num)
    {
        coinGot += num;
        // addedCoin is kept separately so that the progress-based recomputations in CalcCoin and
        // onServerSync still include bonus coins.
        addedCoin += num;
        if (attachHero is Player)
        {
            this.PostEvent(EvtType.OnVictroyCoinChangeEffect, ClientBattleManager.Evt2String[EvtType.OnVictroyCoinChangeEffect], true);
            // Animates the displayed count from the old total to the new one.
            StartCoroutine(ChangeCoin(coinGot-num, coinGot));
        }
    }

    IEnumerator ChangeCoin(int startNum, int endNum)
    {
        var T = 1.0f;
        var t = 0f;
        while (t < 1.0)
        {
            
            // With T at 1, t reaches 1 after about one second of frames. The value posted each
            // frame is the truncated lerp between the two counts.
            t += Time.deltaTime/T;
            var value = (int) Mathf.Lerp(startNum, endNum, t);
            
            this.PostEvent(EvtType.OnVictoryCoinChange, ClientBattleManager.Evt2String[EvtType.OnVictoryCoinChange], value);
            yield return null;
        }
    }

    public void DisTrack(Hero target)
    {
        if (isCatched)
            return;
        if (attachHero is Player)
        {
            
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnBlackManTrack], target);

            const string _desPath = "Client/Props/PropEffect/BlackManEye";
            // Any existing eye is destroyed first, so at most one eye instance hangs from
            // WandHolder.
            if (blackManEye != null)
                Destroy(blackManEye);
            blackManEye = Resources.Load<GameObject>(_desPath).Clone();

            blackManEye.setParent(attachHero.WandHolder, 1f);
            
            // Keeps the minimap camera on the tracker until CancelRequest is called in Catched or
            // CancleTrak.
            SparkSingleton<MiniCameraManager>.Instance.AllwaysRequest(target);
        }
    }

    public void OnTrackTarget(Hero target)
    {
        if (isCatched)
            return;
        if (attachHero is Player)
        {
            
            this.PostEvent(EvtType.OnBlackManWatchIn, ClientBattleManager.Evt2String[EvtType.OnBlackManWatchIn], false);
    
        }
    }

    public void CancleTrak(Hero target)
    {
        if (isCatched)
            return;
        if (attachHero is Player || attachHero is AI)
        {
            // Both players and AI get the visual effect and the delayed speed boost. Only the
            // Player also gets the UI notifications and eye removal.
            attachHero.setPropEffect("NewRankRecordEffect", 1f);
            StartCoroutine(AddSpeedUp());
            if (attachHero is Player)
            {
                this.postNotification(ClientBattleManager.Evt2String[EvtType.OffBlackManTrack], target);
                this.PostEvent(EvtType.OnBuffEffectAddText,
                    ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddText], "摆脱追踪");
                if (blackManEye != null)
                {
                    StartCoroutine(DestroyEye());
                    blackManEye.GetComponentInChildren<Animator>().Play("Eyedie");
                }
                SparkSingleton<MiniCameraManager>.Instance.CancelRequest();     
            }
        }
    }

    public void CancelTrackTarget(Hero target)
    {
        if (attachHero is Player)
        {
            this.PostEvent(EvtType.OnBlackManWatchOut, ClientBattleManager.Evt2String[EvtType.OnBlackManWatchOut], false);
        }
    }

    IEnumerator AddSpeedUp()
    {
        // The delay lets the first effect play for its 1 second before the speed effect is
        // applied.
        yield return new WaitForSeconds(1.1f);
        attachHero.setPropEffect("SpeedUpCommEffect", 5f, 0.1f);
    }

    IEnumerator DestroyEye()
    {
        yield return new WaitForSeconds(1f);
        Destroy(blackManEye);
    }

    [RPC]
    public void FinishGame()
    {
        isFinishGame = true;
        GameOver();
        if (SparkNetwork.isServer)
        {
            // The server relays the call to the other peers. On a client the same method only sets
            // the flag and stops the coin coroutine.
            networkView.serverCallRPC("FinishGame", uLink.RPCMode.Others);
        }
    }
}
