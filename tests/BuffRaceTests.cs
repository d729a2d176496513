using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Card buffs: the buffs of the equipment the hero wears (buffProperty rows through BattleBuffBase.Effect2Comp)
    // change the hero when a PVE race starts from the main menu, as PveRaceTests starts one.
    [Collection("Engine")]
    public class BuffRaceTests
    {
        // the current hero wears these equipments (server record and the client's copy), then level 0 starts
        static Player StartRace(Lobby lobby, params int[] equips)
        {
            // Both copies get the same equipment, so the server's record and the client agree on
            // what the hero wears.
            foreach (UserData user in new[] { lobby.Record, UserData.Instance })
            {
                HeroData hero = user.Heroes.Single(h => h.configID == user.currentHeroCfg);
                for (int i = 0; i < equips.Length; i++)
                {
                    // Equipment ids start at 1, in the order given; each is at enchant 1 and owned
                    // by the current hero.
                    user.Equips.Add(new EquipData { id = i + 1, equip = (ushort)equips[i], enchant = 1, hero = (uint)hero.configID });
                }
                hero.equip0 = 1;
                // The second slot holds id 2 only when a second equipment was given; -1 leaves it
                // empty.
                hero.equip1 = equips.Length > 1 ? 2 : -1;
            }
            Level.PlaceOnLoad("Map_0_0", 0, 200f);
            Level.Enter();
            // 3000 is the wait for the race scene; on failure, the logged errors become the assert
            // message.
            Assert.True(Lobby.Until(() => Player.Instance != null && Lobby.Menu<BattleMenuLogic>() != null, 3000), Lobby.Errors());
            return Player.Instance;
        }

        static float Power(Hero hero) { return hero.GetComponent<RunMotor>().Power; }

        // boots 501: max stamina +20 (165 without), missile attack +10%, speed +10% (run power 9 without); the hero's
        // unlocked skill and prop add their attack; the AI wear the aiEquip table's equipment of their level
        [Fact]
        public void EquipmentBuffs_RaiseMaxStaminaSpeedAndPropAttack_AtRaceStart()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(lobby, 501);
                // The 165 without boots plus 20 gives 185, and stamina starts full at that
                // maximum.
                Assert.Equal(185f, hero.heroAttr.MaxStamina);
                Assert.Equal(185f, hero.Stamina);
                // The run power of 9 plus 10% gives 9.9.
                Assert.Equal(9.9f, Power(hero), 3);
                Assert.Equal(0.1f, hero.heroAttr.propAttackAddRation[1], 3);
                Assert.Equal(23f, hero.heroAttr.attackValueAdd[1]); // the hero's skill 烈焰 +15, the missile prop's +8
                Assert.NotNull(Object.FindObjectOfType<AI>().GetComponent<Buff45>());
            }
        }

        // the missile bag 502 (buff 91, every 6 s): the HUD's buff bar announces the missile, then it fills a slot
        [Fact]
        public void FreePropBuff_ShowsOnTheBuffBar_ThenFillsAPropSlot()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(lobby, 502);
                // The slot is still empty at the start; only the buff fills it later.
                Assert.Null(hero.CurrentProp[0]);
                Assert.True(Lobby.Until(() => Object.FindObjectsOfType<UIShowBuffEffectBarItem>().Any(i => i.gameObject.activeInHierarchy && i.m_centerText.text == "即将获得")), Lobby.Errors());
                Assert.True(Lobby.Until(() => hero.CurrentProp[0] != null), Lobby.Errors());
                Assert.IsAssignableFrom<propMissile1>(hero.CurrentProp[0]);
            }
        }

        // two boots: the stamina and prop attack buffs add up, the speed buff keeps the larger value (Buff67)
        [Fact]
        public void TwoOfTheSameBuff_StackAsTheirClassesSay()
        {
            using (var lobby = new Lobby())
            {
                Player hero = StartRace(lobby, 501, 501);
                // The stamina bonuses add up: 165 + 20 + 20 = 205, and the prop attack bonuses
                // give 0.1 + 0.1 = 0.2.
                Assert.Equal(205f, hero.heroAttr.MaxStamina);
                Assert.Equal(0.2f, hero.heroAttr.propAttackAddRation[1], 3);
                // The speed bonus is not summed to 9 × 1.2; the larger single value of 10% gives
                // 9.9.
                Assert.Equal(9.9f, Power(hero), 3);
            }
        }
    }
}
