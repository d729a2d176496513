using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A PVE race from the main menu: level select -> api/gamelevel -> LoadingSceneMenu -> the level (placed on its
    // scene's load) -> the race -> the result reported -> the result menu.
    [Collection("Engine")]
    public class PveRaceTests
    {
        // the level select's Start on level 0, its scene placed as its designer made it
        static void StartRace(int ais = 1, bool ahead = false)
        {
            // ais racers; with ahead they start in front of the player.
            Level.PlaceOnLoad("Map_0_0", 0, 30f, ais, ahead);
            Level.Enter();
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
        }

        [Fact]
        public void Race_RunsFromLevelSelectToTheResult_AndTheRecordHasIt()
        {
            using (var lobby = new Lobby())
            {
                int gold = lobby.Record.gold;
                StartRace();
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Lobby.Errors());
                Assert.Equal(1, lobby.Record.bestLevel);
                Assert.True(lobby.Record.gold > gold);
                // The client's gold must match the record after the result is reported.
                Assert.Equal(lobby.Record.gold, UserData.Instance.gold);
                // A clear in the normal mode stores its stars as easyStar.
                Assert.Equal(3, UserData.Instance.Levels.Single(l => l.level == 0).easyStar);
                // the normal mode's stars show on the result menu
                Assert.True(Lobby.Until(() => Lobby.Active("PVESimpleMode_Star/star2") != null, 3000), Lobby.Errors());
                Assert.True(Lobby.Until(() => Lobby.Active("btnReturn") != null, 1000), Lobby.Errors());
                Lobby.Click("btnReturn");
                Assert.True(Lobby.Until(() => Lobby.Menu<LevelSelectMenuLogic>() != null && Lobby.Menu<StartMenuLogic>() == null, 3000), Lobby.Errors());
            }
        }
    

        // level 0's first clear also gives its "首次通关" loot (mainTask[3]: 100 gold, 20 experience), which passes
        // team level 0 (100); cleared again, no experience
        [Fact]
        public void FirstClear_GivesTheExperience_NotTheSecondTime()
        {
            using (var lobby = new Lobby())
            {
                // 90 + 20 from the first clear is 110, past level 0's 100, so the team reaches
                // level 1 and the upgrade menu shows.
                lobby.Record.exp = UserData.Instance.exp = 90;
                StartRace();
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Lobby.Errors());
                Assert.Equal(110, lobby.Record.exp);
                Assert.Equal(1, lobby.Record.level);
                Assert.True(Lobby.Until(() => Lobby.Menu<UpgradeMenu>() != null, 1000), Lobby.Errors());
                Assert.Equal(1, UserData.Instance.level);
                Assert.Equal(110, UserData.Instance.exp);
                Lobby.Click("UpgradeMenu/btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Active("btnReturn") != null, 1000), Lobby.Errors());
                Lobby.Click("btnReturn");
                Assert.True(Lobby.Until(() => Lobby.Active("LevelInfomation/LevelName")?.GetComponent<UILabel>().text == "河畔小路", 3000), Lobby.Errors());
                // The second entry gets its own placement, registered before the level is entered.
                Level.PlaceOnLoad("Map_0_0", 0, 30f, 1);
                Lobby.Click("map0/levelList/level0");
                Lobby.Click("UnLockLevel");
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000), Lobby.Errors());
                // Still 110 after the second clear: the first-clear loot is given once.
                Assert.Equal(110, lobby.Record.exp);
                Assert.Equal(1, lobby.Record.bestLevel);
            }
        }

        // two AI finish before the player: the main condition (finish among the first two) fails, the server answers
        // a lost race and the lose menu leads back to level select
        [Fact]
        public void LostRace_ShowsTheLoseMenu_AndTheLevelStaysNew()
        {
            using (var lobby = new Lobby())
            {
                // Two AI ahead of the player make sure both finish first.
                StartRace(2, true);
                Assert.True(Lobby.Until(() => Lobby.Menu<LoseMenuLogicPVE>() != null, 6000), Lobby.Errors());
                Assert.Equal(0, lobby.Record.bestLevel);
                // A lost race writes no level entry and leaves bestLevel at 0.
                Assert.Empty(lobby.Record.Levels);
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Menu<LevelSelectMenuLogic>() != null && Lobby.Menu<StartMenuLogic>() == null, 3000), Lobby.Errors());
            }
        }

        // pause from the HUD, then quit: the main menu comes back; the race is not reported
        [Fact]
        public void Pause_ThenQuit_GoesBackToTheMainMenu()
        {
            using (var lobby = new Lobby())
            {
                StartRace();
                UICamera.Notify(Lobby.Active("btnPause"), "OnPress", true); // the HUD answers presses
                Assert.True(Lobby.Until(() => Lobby.Menu<PauseMenuLogicPVE>() != null), Lobby.Errors());
                // The pause stops game time; the quit must set it back to 1.
                Assert.True(Lobby.Until(() => Time.timeScale == 0f));
                Lobby.Click("btnQuit");
                Assert.True(Lobby.Until(() => Lobby.Menu<MainMenuLogic3>() != null && Lobby.Menu<PauseMenuLogicPVE>() == null, 3000), Lobby.Errors());
                Assert.Equal(1f, Time.timeScale);
                // bestLevel still 0 shows the race was never reported.
                Assert.Equal(0, lobby.Record.bestLevel);
            }
        }
    }
}
