/*
 * Drives the main menu's activity and settings screens through the Lobby helpers: it clicks
 * objects by name, polls with Until while the frames run, then checks both the lobby's stored
 * record and the client's singletons. Has, Trophies and Top are shared probes: Has reads reward
 * holdings, Trophies waits for the reward pop-up, and Top checks which menu is on top. Each test
 * runs inside a using block on a fresh Lobby. The xUnit "Engine" collection keeps these tests from
 * running in parallel with others in that collection, since they share the engine and the
 * singletons.
 */
using System;
using System.Linq;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The activities (btnAct -> ActivityMenu02: the daily sign-in, the login package, the week check-in) and the
    // settings (btnSystem -> SystemSetMenu), from the main menu.
    [Collection("Engine")]
    public class ActivityMenuTests
    {
        // what the player has of a reward item: gold, diamonds, the pet it unlocks (1), else the bag's count
        static int Has(UserData user, int item)
        {
            if (item == 10000) return user.gold;
            if (item == 10001) return user.diamond;
            // Pet rewards map to a pet config id by subtracting 16000, e.g. item 16502 counts
            // unlocked pets with configId 502.
            if (item >= 16500 && item < 17000) return user.Pets.Count(p => p.configId == item - 16000 && p.unlocked);
            // Any other id sums the counts of every bag entry with that id, so split stacks add up
            // and an absent item gives 0.
            return user.Items.Where(i => i.itemId == item).Sum(i => i.count);
        }

        // the reward pop-up has shown its rewards (one after another; the tips come last), the item among them
        static bool Trophies(int item)
        {
            TrophiesMenuLogic menu = Lobby.Menu<TrophiesMenuLogic>();
            // Reward slots are named by item id, so Find locates the item's slot; with no pop-up
            // open the probe returns false instead of throwing.
            Transform shown = menu != null ? menu.TrophyGrid.transform.Find(item.ToString()) : null;
            // The tips must be active as well, because they appear last; true therefore means the
            // pop-up has finished showing.
            return shown != null && menu.Tips.activeSelf;
        }

        static bool Top<T>()
        {
            // True only when the UIManager's current menu is a T, meaning it is on top and not
            // just present underneath another menu.
            return SparkSingleton<UIManager>.Instance.CurrentMenu is T;
        }

        [Fact]
        public void SignIn_MarksTodayAndGivesItsReward_OnceADay()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnAct");
                var config = DailySignConfig.Instance;
                Assert.True(Lobby.Until(() => Lobby.Active("ScrollView/Grid") != null));
                UIGrid grid = Lobby.Active("ScrollView/Grid").GetComponent<UIGrid>();
                // Waits until one slot exists per login reward and the ItemPref template is no
                // longer active, so the grid's indices match the config's.
                Assert.True(Lobby.Until(() => grid.GetChildList().Count == config.loginReward.Count && Lobby.Active("ItemPref") == null));
                // Day index counted from the config's start: a start on the 1st and a client date
                // of the 4th give 3, which indexes loginReward, signDataNew and the grid child.
                int today = (ClientTime.Now.Date - DateTime.Parse(config.startTime)).Days;
                var reward = config.loginReward[today];
                int had = Has(lobby.Record, reward.item);

                Lobby.Click("BtnSign");

                Assert.True(Lobby.Until(() => Trophies(reward.item)));
                // signDataNew holds one character per day, where '1' marks a signed day.
                Assert.Equal('1', lobby.Record.signDataNew[today]);
                Assert.Equal(had + reward.quantity, Has(lobby.Record, reward.item));
                Assert.True(grid.GetChild(today).Find("mask").gameObject.activeSelf);
                Lobby.Click("btnConfirm");

                Lobby.Click("BtnSign");
                // A second sign-in on the same day only brings up the already-signed message and
                // leaves the holdings unchanged.
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "今天已经签到过了") != null));
                Assert.Equal(had + reward.quantity, Has(lobby.Record, reward.item));
                Lobby.Click("btnOK");

                // the last box is out of reach on the first day: it shows its rewards
                Lobby.Click("2");
                Assert.True(Lobby.Until(() => Lobby.Menu<SignMenuExtraRewardsLogic>() != null));
                // Box "2" is matched against extraReward[2], so the pop-up should show one grid
                // child per extra item of that box.
                Assert.Equal(config.extraReward[2].extraItem.Count, Lobby.Menu<SignMenuExtraRewardsLogic>().Grid.transform.childCount);
            }
        }

        [Fact]
        public void WeekCheckInAndLoginPackage_GiveTheFirstDaysRewards_TheExperienceRaisesTheLevel()
        {
            using (var lobby = new Lobby())
            {
                lobby.Record.exp = UserData.Instance.exp = 90;   // earned before: the week's 20 make a level
                Lobby.Click("btnAct");
                Assert.True(Lobby.Until(() => Lobby.Menu<ActivityMenuLogic2>() != null));
                Lobby.Click("tabWeek");
                Assert.True(Lobby.Until(() => Lobby.Active("CheckButton") != null));
                int gold = lobby.Record.gold;

                Lobby.Click("CheckButton");

                // Item 10007 must be among the week check-in rewards, which also add 100 gold; the
                // lobby record's level is checked at once.
                Assert.True(Lobby.Until(() => Trophies(10007)));
                Assert.Equal(1, lobby.Record.weekCheckData.weekCheckStr);
                Assert.Equal(gold + 100, lobby.Record.gold);
                Assert.Equal(1, lobby.Record.level);
                Lobby.Click("btnConfirm");
                // Waits for the check-in button to go away and for the activity menu to be back on
                // top before the next tab is opened.
                Assert.True(Lobby.Until(() => Lobby.Active("CheckButton") == null && Top<ActivityMenuLogic2>()));

                Lobby.Click("tabPackage");
                Assert.True(Lobby.Until(() => Lobby.Active("PackageGrid/day1/texDay") != null
                    && Lobby.Active("PackageGrid/day1/texDay").GetComponent<UILabel>().text == "第1天"));
                Lobby.Click("RewardBtn");

                Assert.True(Lobby.Until(() => Trophies(10000)));
                Assert.Contains("1", lobby.Record.checkInData.weekDaysStr.ToString());   // the days taken, as digits
                // The 600 gold in total is the week check-in's 100 plus 500 from the first package
                // day.
                Assert.Equal(gold + 600, lobby.Record.gold);
                Lobby.Click("btnConfirm");
                // The client's level-up is shown only after the reward pop-up is closed, and the
                // client's UserData then agrees with the record.
                Assert.True(Lobby.Until(() => Lobby.Menu<UpgradeMenu>() != null));
                Assert.Equal(1, UserData.Instance.level);
                Lobby.Click("btnConfirm");
                Assert.False(Lobby.Active("RewardBtn").GetComponent<BoxCollider>().enabled);   // taken: grayed
            }
        }

        [Fact]
        public void Settings_KeepTheMusicAndControlMode_LogoutReturnsToTheLoginMenu()
        {
            using (var lobby = new Lobby())
            {
                // The original values are kept because the settings are saved to PlayerPrefs and
                // would carry over into later tests.
                float music = UserConfig.Instance.GetBgmVolume();
                int control = UserConfig.Instance.ControlMode;
                Lobby.Click("btnSystem");
                Assert.True(Lobby.Until(() => Lobby.Menu<SystemSettingLogic>() != null && Lobby.Menu<SystemSettingLogic>().ID.text != ""));
                Lobby.Click("music");
                Lobby.Click("control");
                Lobby.Click("btnConfirm");

                Assert.True(Lobby.Until(() => Lobby.Menu<SystemSettingLogic>() == null));
                // The music click toggles the volume: any volume above 0 becomes 0, and 0 becomes
                // 1.
                Assert.Equal(music > 0 ? 0f : 1f, UserConfig.Instance.GetBgmVolume());
                // The control mode toggles between 0 and 1, hence 1 - control.
                Assert.Equal(1 - control, UserConfig.Instance.ControlMode);
                // Polls the saved JSON under the "UserConfig" key until it holds the new mode, so
                // that the save has happened.
                Assert.True(Lobby.Until(() => SparkSingleton<PlayerPrefsManager>.Instance.GetString("UserConfig").Contains("\"ControlMode\":" + (1 - control))));
                Lobby.Click("btnSystem");
                // Reopening the settings shows the toggled state, e.g. music that was on now shows
                // music/off.
                Assert.True(Lobby.Until(() => Lobby.Active(music > 0 ? "music/off" : "music/on") != null
                    && Lobby.Active(control == 0 ? "control/left" : "control/right") != null));

                Lobby.Click("btnLogOut");
                Assert.True(Lobby.Until(() => Lobby.Active("btnLogin") != null));
                Assert.Null(Lobby.Menu<MainMenuLogic3>());
                Assert.Null(UpperBarLogic.Instance);
                // Restores and saves the original settings so that later tests start from the same
                // preferences.
                UserConfig.Instance.SetBgmVolume(music);
                UserConfig.Instance.ControlMode = control;
                UserConfig.Instance.localSave();
            }
        }
    }
}
