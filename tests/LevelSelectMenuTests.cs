/*
 * Opens the level select with a chosen progress and checks four paths: entering a level, the
 * recommendation shown for a level that is too strong, the refusals for a locked level and for
 * missing stamina, and the star box of map 0. OpenLevelSelect writes the progress to the server's
 * record and to the client's data before btnPVE is clicked, so both sides agree from the start.
 * Each test has its own Lobby, which is disposed at the end.
 */
using System;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The level select ("GatesMenu", LevelSelectMenuLogic) from the main menu's btnPVE: entering a level (api/gamelevel,
    // then LoadingSceneMenu loads the level's scene), its refusals, and the star box of a map (api/treasurebox).
    [Collection("Engine")]
    public class LevelSelectMenuTests
    {
        // The player's progress on the server and in the client (the stand-in's new player has passed no level,
        // bestLevel 0; the level select opens from level 0 on), then btnPVE once the main menu has loaded.
        static void OpenLevelSelect(Lobby lobby, int bestLevel, int starBestLevel, int starredLevels)
        {
            foreach (UserData user in new[] { lobby.Record, UserData.Instance })
            {
                user.bestLevel = bestLevel;
                user.starBestLevel = starBestLevel;
                // Builds the first starredLevels levels, each with all three tasks done and three
                // easy stars. For example, 4 gives levels 0 to 3.
                user.Levels = Enumerable.Range(0, starredLevels)
                    .Select(l => new LevelData { level = l, task0 = true, task1 = true, task2 = true, easyStar = 3 }).ToList();
            }
            Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
            Lobby.Click("btnPVE");
            // The level name must be filled and no story may be open, so the next click reaches
            // the level select and not a story. On failure the message is the raw Engine.Errors
            // list.
            Assert.True(Lobby.Until(() => Lobby.Active("LevelInfomation/LevelName") != null
                && Lobby.Active("LevelInfomation/LevelName").GetComponent<UILabel>().text != "" && Lobby.Menu<StoryMenu>() == null),
                string.Join(" | ", Engine.Errors));
        }

        static string FloatingText()
        {
            // Returns null until a floating bar has been created.
            return FloatingBarMenu.me != null ? FloatingBarMenu.me.contentLabel.text : null;
        }

        [Fact]
        public void EnteringALevelTakesTheStaminaAndLoadsItsSceneWithTheToken()
        {
            using (var lobby = new Lobby())
            {
                OpenLevelSelect(lobby, 0, 0, 0);
                Lobby.Click("UnLockLevel");

                // Level 0 of map 0 loads the scene Map_0_0.
                Assert.True(Lobby.Until(() => SceneManager.GetActiveScene().name == "Map_0_0"));
                // The new player's 8 stamina drops by the 1 that a level costs.
                Assert.Equal(8 - 1, lobby.Record.hp);
                Assert.Equal(lobby.Record.hp, UserData.Instance.hp);
                // The level token handed to the battle must parse as a Guid.
                Assert.True(Guid.TryParse(ClientBattleManager.LevelToken, out _));
                Assert.Equal("Map_0_0", Lobby.Menu<LoadingSceneMenuLogic>().sceneName);
                Assert.Null(Lobby.Menu<LevelSelectMenuLogic>());
            }
        }

        [Fact]
        public void ALevelAboveThePlayersAttackRecommendsGettingStrongerOrStartsAnyway()
        {
            using (var lobby = new Lobby())
            {
                // With bestLevel 4, level 4 is the current one. RecommandMenu is checked right
                // after the click without waiting, and no stamina has been taken at that point.
                OpenLevelSelect(lobby, 4, 0, 4);
                Lobby.Click("UnLockLevel");
                Assert.NotNull(Lobby.Menu<RecommandMenu>());
                Assert.Equal(8, lobby.Record.hp);

                Lobby.Click("btnForce");
                // btnForce skips the recommendation, loads Map_0_4 and takes the stamina then.
                Assert.True(Lobby.Until(() => SceneManager.GetActiveScene().name == "Map_0_4"));
                Assert.Equal(8 - 1, lobby.Record.hp);
            }
        }

        [Fact]
        public void ALockedLevelAndTooLittleStaminaAreRefused()
        {
            using (var lobby = new Lobby())
            {
                OpenLevelSelect(lobby, 0, 0, 0);
                Lobby.Click("map0/levelList/level1");
                // Level 1 is beyond bestLevel 0, so the start button is missing and the lock hint
                // shows.
                Assert.Null(Lobby.Active("UnLockLevel"));
                Assert.NotNull(Lobby.Active("unlockBtn/tips3"));

                // the server's record has no stamina left
                lobby.Record.hp = 0;
                // Only the server's record has 0 stamina; the client still has 8. The refusal
                // therefore comes back from the server, and the record stays at 0.
                Lobby.Click("map0/levelList/level0");
                Lobby.Click("UnLockLevel");
                Assert.True(Lobby.Until(() => FloatingText() == "体力不足"));
                Assert.Equal(0, lobby.Record.hp);

                // none left in the client: it does not ask
                UserData.Instance.hp = 0;
                // The label is cleared so the next wait cannot match the previous message.
                FloatingBarMenu.me.contentLabel.text = "";
                Lobby.Click("UnLockLevel");
                Assert.True(Lobby.Until(() => FloatingText() == "体力不足"));
                Assert.NotEqual("Map_0_0", SceneManager.GetActiveScene().name);
                Assert.Equal(0, lobby.Record.hp);
            }
        }

        [Fact]
        public void TheStarBoxGivesItsRewardOnceAllFifteenStarsAreWon()
        {
            using (var lobby = new Lobby())
            {
                // Four levels with three tasks each give 12 stars on the hard tab, short of the 15
                // the box asks for.
                OpenLevelSelect(lobby, 10, 4, 4);
                Lobby.Click("hard");
                Lobby.Click("starBox");
                Lobby.Click("takeReward");
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "星星不足15颗，无法领取宝箱") != null), string.Join(" | ", Engine.Errors));

                foreach (UserData user in new[] { lobby.Record, UserData.Instance })
                {
                    // A fifth level with its three tasks done brings the total to 15. It has no
                    // easyStar, so on this tab the stars come from the task flags.
                    user.Levels.Add(new LevelData { level = 4, task0 = true, task1 = true, task2 = true });
                }
                int gold = lobby.Record.gold;
                Lobby.Click("starBox");
                Lobby.Click("takeReward");
                Assert.True(Lobby.Until(() => Lobby.Menu<TrophiesMenuLogic>() != null));
                Assert.Equal(gold + 300, lobby.Record.gold);
                Assert.Equal(gold + 300, UserData.Instance.gold);
                Assert.Single(lobby.Record.Equips, e => e.equip == 101); // item 31101, the straw hat
                // Box 0 is now recorded as opened.
                Assert.Equal(new[] { 0 }, lobby.Record.OpenedTreasureBoxes);

                Lobby.Click("starBox");
                // A second claim is refused at once; the message box is looked for without
                // waiting.
                Assert.NotNull(Lobby.CommonMenu(text => text == "宝箱已领取"));
            }
        }
    }
}
