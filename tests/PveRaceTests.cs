using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class PveRaceTests
    {
        [Fact]
        public void Race_RunsFromTheStartToTheResult()
        {
            using (var lobby = new Lobby())
            {
                Level.PlaceOnLoad("Map_0_0", 0);
                // TEMP: what level select does after api/gamelevel
                ClientBattleManager.LevelToken = "t";
                var players = (System.Collections.IDictionary)typeof(GameServer.Server).GetField("playersById", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(lobby.Server);
                var pl = players[UserData.Instance.id]; pl.GetType().GetField("LevelToken").SetValue(pl, "t");
                SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetLevel", 0);
                SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetMode", 0);
                SparkSingleton<UIManager>.Instance.unpopAll();
                SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu").sceneName = "Map_0_0";
                Assert.True(Lobby.Until(() => Player.Instance != null, 2000), "no hero; errors: " + string.Join(" | ", Engine.Errors));
                for (int i = 0; i < 20; i++) { Lobby.Until(() => false, 30); var pc = Player.Instance.transform.Find("PhysicalCheck/PhysicalAttribute3"); System.Console.WriteLine("DBG " + Player.Instance.transform.position + " v=" + Player.Instance.GetComponent<Rigidbody2D>().velocity + " col=" + pc.gameObject.activeInHierarchy + " r=" + pc.GetComponent<CircleCollider2D>().radius + " ground=" + GameObject.Find("Ground")?.transform.position + " menus=" + string.Join(",", SparkSingleton<UIManager>.Instance.transform.Cast<Transform>().Select(t => t.name))); }
                Assert.True(Lobby.Until(() => Lobby.Menu<GameEndSettlementMenuLoigc>() != null, 6000),
                    "no result; x=" + Player.Instance.transform.position + " attr=" + (Player.Instance.heroAttr.attackValueAdd == null) + (Player.Instance.heroAttr.critical == null) + " comps=" + string.Join(",", Player.Instance.GetComponents<Component>().Select(c => c.GetType().Name)) + " errors: " + string.Join(" | ", Engine.Errors.Select(e => string.Join("/", e.Split((char)10).Take(3))).Distinct()));
            }
        }
    }
}
