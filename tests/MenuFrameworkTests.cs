/*
 * Exercises UIManager directly with no lobby: each test pops menus by prefab name, steps the
 * engine a set number of frames with Engine.Run or until a condition with Engine.RunUntil, and
 * sends button clicks through UICamera.Notify. The constructor resets the engine before each test,
 * so no menus or errors carry over between tests, and every test ends by checking that
 * Engine.Errors is empty. Tests that open the upper bar set UserData.Instance first and clear it
 * in finally, because the bar reads gold and stamina from it.
 */
using System.Collections.Generic;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The menu framework: UIManager pops the menus from their prefab files (Client/UI720/<name>) under itself,
    // MenuBase wires their buttons, the focus stack gives the focus back and moves the login pop-up queue on.
    [Collection("Engine")]
    public class MenuFrameworkTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public MenuFrameworkTests() { Engine.Reset(); }

        static UIManager UI { get { return SparkSingleton<UIManager>.Instance; } }

        // As the host presses a button.
        static void Click(MenuBase menu, string path)
        {
            // A wrong path makes Find return null and the .gameObject access throw; the message
            // goes straight to the found button object with a null argument.
            UICamera.Notify(menu.transform.Find(path).gameObject, "OnClick", null);
        }

        /// <summary>
        /// The description text from the prefab's label; once onStart runs it is repeated three
        /// times, joined by newlines.
        /// </summary>
        const string Rule = "Race against the black man.";

        [Fact]
        public void PopMenu_RunsOnAwakeAtOnce_OnStartAfterTheCallersSetUp_AndMakesItCurrentMenu()
        {
            // popMenu returns once OnAwake has run, before the menu's onStart, so the caller can
            // still set the menu up.
            var rule = UI.popMenu<UltimateGameRuleLogic>("UltimateGameRule");

            Assert.NotNull(rule);
            Assert.Equal("UltimateGameRule", rule.name);
            Assert.Same(UI.transform, rule.transform.parent);
            Assert.NotNull(rule.BackButton);            // URMenuBase.OnAwake added Client/UI720/btnReturn
            Assert.Equal(Rule, rule.TxtDesc.text);      // onStart has not run yet
            Assert.Same(rule, UI.CurrentMenu);
            // getMenuCount counts stacked menus only; an overlay popped with false is not counted.
            Assert.Equal(1, UI.getMenuCount());

            // One frame lets Start run, which calls onStart and triples the description.
            Engine.Run(1);

            Assert.Equal(Rule + "\n" + Rule + "\n" + Rule, rule.TxtDesc.text);
            // Looking up by type and by prefab name both return the same instance.
            Assert.Same(rule, UI.getMenu<UltimateGameRuleLogic>());
            Assert.Same(rule, UI.getMenu("UltimateGameRule"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ClickOnAChildButton_ReachesOnClick()
        {
            var popup = UI.popMenu<LoginActiveMenu>("LoginActiveMenu");
            Engine.Run(1);

            Click(popup, "btnClose");

            // Closing takes effect at once: the menu is no longer found and there is no current
            // menu.
            Assert.Null(UI.getMenu<LoginActiveMenu>());
            Assert.Null(UI.CurrentMenu);
            Engine.Run(1);
            // Unity's Destroy finishes at the end of the frame, after which the destroyed object
            // compares equal to null.
            Assert.True(popup == null);

            var rule = UI.popMenu<UltimateGameRuleLogic>("UltimateGameRule");
            Engine.Run(1);

            // The return button is found through the BackButton property rather than a path.
            UICamera.Notify(rule.BackButton.gameObject, "OnClick", null);  // the back button URMenuBase adds

            Assert.Null(UI.getMenu<UltimateGameRuleLogic>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Unpop_GivesTheFocusBackToTheMenuBelow()
        {
            var rule = UI.popMenu<UltimateGameRuleLogic>("UltimateGameRule");
            Engine.Run(1);
            var popup = UI.popMenu<LoginActiveMenu>("LoginActiveMenu");
            Engine.Run(1);

            Assert.Same(popup, UI.CurrentMenu);
            // The menu below fades out over frames and deactivates itself; RunUntil allows up to
            // 60 frames.
            Assert.True(Engine.RunUntil(() => !rule.gameObject.activeSelf, 60));   // faded out under the new one
            Assert.Same(rule, UI.getMenu<UltimateGameRuleLogic>());                 // found while inactive

            Click(popup, "btnClose");

            // Unpopping gives the focus back and reactivates the menu below in the same call, with
            // no frame run.
            Assert.Same(rule, UI.CurrentMenu);
            Assert.True(rule.gameObject.activeSelf);
            // Thirty more frames show the menu below does not fade out again.
            Engine.Run(30);
            Assert.True(rule.gameObject.activeSelf);
            Assert.Equal(1, UI.getMenuCount());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnOverlay_IsNotCounted_AndStaysWhenTheStackIsClosed()
        {
            UserData.Instance = new UserData { gold = 120, diamond = 5, hp = 3, maxHp = 10 };
            try
            {
                // Popped with false, the bar stays off the stack: it is not counted and does not
                // become current.
                var bar = UI.popMenu<UpperBarLogic>("UpperBar", false);

                Assert.Equal(0, UI.getMenuCount());
                Assert.Null(UI.CurrentMenu);
                Assert.Same(bar, UpperBarLogic.Instance);
                Assert.Same(bar, UI.getMenu<UpperBarLogic>());
                Engine.Run(1);
                // After Start the bar shows gold as a number and stamina as hp/maxHp from the
                // UserData set above.
                Assert.Equal("120", bar.TxtGold.text);
                Assert.Equal("3/10", bar.TxtStamina.text);

                var rule = UI.popMenu<UltimateGameRuleLogic>("UltimateGameRule");
                Assert.Equal(1, UI.getMenuCount());
                Assert.Same(rule, UI.CurrentMenu);

                // unpopAll closes the stacked menu; unpopping a menu that is not open, by name or
                // by type, does nothing and logs no error.
                UI.unpopAll();
                UI.unpopMenu("StartMenu");              // not open: nothing happens
                UI.unpopMenu<StartMenuLogic>();
                Engine.Run(1);

                Assert.Equal(0, UI.getMenuCount());
                Assert.True(rule == null);
                Assert.Same(bar, UI.getMenu<UpperBarLogic>());
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                UserData.Instance = null;
            }
        }

        [Fact]
        public void ClosingTheLastStackedMenu_MovesTheLoginQueueOn()
        {
            var login = UI.popMenu<UltimateGameRuleLogic>("UltimateGameRule");   // a login screen still open
            // The queue is only stored here, because a stacked menu is still current.
            UI.QueueMenus(new List<string> { "LoginActiveMenu", "UltimateGameRule" });
            Assert.Same(login, UI.CurrentMenu);

            // Closing the last stacked menu pops the first queued menu at once, as a popup.
            UI.unpopMenu(login);

            var popup = Assert.IsType<LoginActiveMenu>(UI.CurrentMenu);
            Assert.True(popup.IsPopup);
            Engine.Run(1);

            Click(popup, "btnClose");

            // Closing the popup pops the next queued name, a new instance rather than the closed
            // one; a count of 1 shows the popup is gone.
            var next = Assert.IsType<UltimateGameRuleLogic>(UI.CurrentMenu);
            Assert.NotSame(login, next);
            Assert.Equal(1, UI.getMenuCount());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CommonMenu_OpensWithTheText_AndItsOkButtonCallsBack()
        {
            bool called = false;

            // The common menu is popped and its label set within this call.
            UI.PopCommonMenu("Not enough diamonds", () => called = true);

            var menu = Assert.IsType<CommonMenuLogic>(UI.CurrentMenu);
            Assert.Equal("Not enough diamonds", menu.contentLabel.text);
            Engine.Run(1);

            Click(menu, "btnOK");

            // The OK button runs the callback and closes the menu.
            Assert.True(called);
            Assert.Null(UI.getMenu<CommonMenuLogic>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LoadMainMenuUI_WithOneArgument_ShowsTheMenuOverTheLoadingScreen_ThenClosesIt()
        {
            UserData.Instance = new UserData { gold = 1, diamond = 2, hp = 3, maxHp = 10 };
            try
            {
                // With one argument the main menu loads StartMenu with the upper bar and puts the
                // named menu on top; the count of 2 is StartMenu and the rule menu, not the
                // overlay bar.
                UI.LoadMainMenuUI("UltimateGameRule");

                Assert.IsType<UltimateGameRuleLogic>(UI.CurrentMenu);
                Assert.NotNull(UI.getMenu<StartMenuLogic>());
                Assert.NotNull(UpperBarLogic.Instance);
                Assert.Equal(2, UI.getMenuCount());

                // The loading screen closes itself within 300 frames, leaving the named menu
                // current.
                Assert.True(Engine.RunUntil(() => UI.getMenu<StartMenuLogic>() == null, 300));
                Assert.IsType<UltimateGameRuleLogic>(UI.CurrentMenu);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                UserData.Instance = null;
            }
        }
    }
}
