using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The guides of a race and after it: the finger on a HUD button, the skip of a level's cut-scene and the
    // new-function pop-ups.
    [Collection("Engine")]
    public class RaceGuideTests
    {
        // level 0 from level select, the current hero wearing the given equipment
        static Player StartRace(Lobby lobby, int equip = 0)
        {
            // With equip 0 the loop runs over an empty array and nothing is worn. Otherwise the
            // same equipment is added to the server record and to the client's UserData, so the
            // two agree when the race starts.
            foreach (UserData user in equip == 0 ? new UserData[0] : new[] { lobby.Record, UserData.Instance })
            {
                HeroData hero = user.Heroes.Single(h => h.configID == user.currentHeroCfg);
                // Equipment row id 1 is bound to the current hero's configID. hero.equip0 below
                // points at that row id.
                user.Equips.Add(new EquipData { id = 1, equip = (ushort)equip, enchant = 1, hero = (uint)hero.configID });
                hero.equip0 = 1;
            }
            Level.PlaceOnLoad("Map_0_0", 0, 200f);
            Level.Enter();
            // The race counts as started only once both the player and the battle menu exist.
            // Lobby.Errors() is the failure message, so a timeout shows what went wrong.
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
            return Player.Instance;
        }

        // a new player's first prop (the missile bag 502 gives one): the finger points at the item button; the press
        // on it fires the prop and the guide closes
        [Fact]
        public void FirstProp_FingerOnTheItemButton_ThePressUsesItAndCloses()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(lobby, 502);
                // The guide is checked only after the missile bag has put a prop in slot 0 and the
                // guide menu has opened.
                Assert.True(Lobby.Until(() => hero.CurrentProp[0] != null && Lobby.Menu<GuideMenuLogic>() != null), Lobby.Errors());
                Assert.Equal(GuideType.BtnItemBattle, Lobby.Menu<GuideMenuLogic>().guideBtnType);
                Assert.NotNull(Lobby.Active("GuideMenu/btnItemArrow"));
                // This is a press, not a click. The guide must fire the prop on the press itself.
                UICamera.Notify(Lobby.Active("btnItemArrow/btnItem"), "OnPress", true);
                Assert.True(Lobby.Until(() => Lobby.Menu<GuideMenuLogic>() == null), Lobby.Errors());
                // An empty slot 0 shows that the press used the prop rather than only closing the
                // guide.
                Assert.Null(hero.CurrentProp[0]);
            }
        }

        // the level's cut-scene trigger stops the hero and plays its animation; the skip menu ends it and the hero runs on
        [Fact]
        public void CutScene_SkipEndsIt_AndTheHeroRunsOn()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(lobby);
                // The trigger moves the camera, so the level's camera must exist. The MainCamera
                // tag is what Camera.main looks for.
                var cam = new GameObject("Camera").AddComponent<Camera>(); // the level's camera, under the hero
                cam.tag = "MainCamera";
                cam.transform.SetParent(hero.transform.Find("CameraHolder"));
                var anim = new GameObject("CutScene").AddComponent<Animator>();
                // It starts inactive so that the activeSelf check below proves the trigger turned
                // it on.
                anim.gameObject.SetActive(false);
                var trigger = new GameObject("TrigMoveCamAndPlayAnim");
                // The trigger sits 4 units ahead of the running hero. A 1x6 box centred at y 2
                // spans y -1 to 5, so the hero cannot pass beside it.
                trigger.transform.position = new Vector3(hero.transform.position.x + 4, 2, 0);
                trigger.AddComponent<BoxCollider2D>().isTrigger = true;
                trigger.GetComponent<BoxCollider2D>().size = new Vector2(1, 6);
                var move = trigger.AddComponent<TrigMoveCamAndPlayAnim>();
                move.CamTargetPos = anim.transform;
                move.PlayAnimator = anim;
                move.AnimName = "Show";
                move.MOVE_TIME = 0.5f;
                Assert.True(Lobby.Until(() => Lobby.Menu<SkipMenuLogic>() != null, 3000), Lobby.Errors());
                Assert.True(anim.gameObject.activeSelf);
                // The hero is held while the cut-scene plays and runs again only after the skip.
                Assert.False(hero.CanStand);
                Lobby.Click("SkipMenu/btnSkip");
                Assert.True(Lobby.Until(() => Lobby.Menu<SkipMenuLogic>() == null && hero.CanStand), Lobby.Errors());
                Assert.False(anim.gameObject.activeSelf);
            }
        }

        // the unlock table opens 大乱斗 (function 9) at team level 4: on level select the new-function pop-up shows
        // it once; its OK closes it and it is not shown again
        [Fact]
        public void TeamLevel4_UnlocksTheMelee_ShownOnce()
        {
            using (var lobby = new Lobby())
            {
                // Without this, a flag left set by an earlier run would hide the pop-up.
                RalbeTia.GameConfig.NewFunConfig.Instance["9"].IsShowed = false; // a device that has not shown it
                // The server record and the client are both set to 4 so they agree.
                lobby.Record.level = UserData.Instance.level = 4;
                // The start menu must be gone before btnPVE can be clicked.
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                Lobby.Click("btnPVE");
                Assert.True(Lobby.Until(() => Lobby.Menu<NewFunctionMenu>() != null), Lobby.Errors());
                Assert.Equal("大乱斗", Lobby.Menu<NewFunctionMenu>().mName.text);
                Lobby.Click("NewFunctionMenu/btnOK");
                Assert.True(Lobby.Until(() => Lobby.Menu<NewFunctionMenu>() == null && RalbeTia.GameConfig.NewFunConfig.Instance["9"].IsShowed), Lobby.Errors());
                Lobby.Click("btnReturn");
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null));
                // Until returning false within 100 means the pop-up did not come back on the main
                // menu.
                Assert.False(Lobby.Until(() => Lobby.Menu<NewFunctionMenu>() != null, 100));
            }
        }
    }
}
