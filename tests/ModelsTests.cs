/*
 * Parses fixed JSON strings with RestSharp's JsonDeserializer into the model classes, then checks
 * plain fields and values derived from them, such as CurrentHero and CurrentPet. The second test
 * reads a nested result: the outer LogRewardResult carries a log entry whose content is itself a
 * JSON string, and that content is parsed again as a RankPVPResult.
 */
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;
using RestSharp;
using RestSharp.Deserializers;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The player's record and the server's results as the client reads them: JSON through RestSharp's JsonDeserializer,
    // members matched by name (what the stand-in server sends).
    [Collection("Engine")]
    public class ModelsTests
    {
        /// <summary>
        /// Resets the engine before each test, as the other engine tests do.
        /// </summary>
        public ModelsTests() { Engine.Reset(); }

        [Fact]
        public void UserData_ReadFromApiUserdata_CurrentHeroAndPetFollowTheirConfigs()
        {
            // currentHeroCfg 100 and currentPetCfg 550 match the first hero's configID and the
            // pet's configId, so CurrentHero is expected to be the level 2 hero and CurrentPet the
            // pet 550.
            string json = "{\"id\":10001,\"name\":\"10001\",\"level\":3,\"gold\":500,\"hp\":8,\"maxHp\":8," +
                          "\"currentHeroCfg\":100,\"currentPetCfg\":550,\"tail\":-1,\"signDataNew\":\"0100\"," +
                          "\"Heroes\":[{\"configID\":100,\"level\":2,\"star\":1,\"unlocked\":true,\"equip0\":5,\"equip1\":-1,\"equip2\":-1,\"equip3\":-1}," +
                          "{\"configID\":101,\"level\":1,\"star\":1,\"unlocked\":false,\"equip0\":-1,\"equip1\":-1,\"equip2\":-1,\"equip3\":-1}]," +
                          "\"Pets\":[{\"configId\":550,\"level\":1,\"star\":1,\"unlocked\":true}]," +
                          "\"Items\":[{\"itemId\":10030,\"count\":2}],\"OpenedTreasureBoxes\":[3,4]," +
                          "\"TaskStatuses\":[{\"id\":1,\"task\":600,\"val\":2,\"rewardGot\":false,\"type\":0}]," +
                          "\"checkInData\":{\"checkin\":1,\"ver\":2,\"last\":1456833600,\"weekDaysStr\":12}," +
                          "\"rankTask\":{\"order\":1,\"val\":4},\"MistInfo\":{\"stage\":-1,\"level\":0,\"tasks\":[1,2],\"hp\":0}}";

            UserData data = new JsonDeserializer().Deserialize<UserData>(json);

            Assert.Equal(10001u, data.id);
            Assert.Equal(500, data.gold);
            Assert.Equal(2, data.CurrentHero.level);
            // getEquipIds returns equip0 to equip3 in order, with -1 kept for empty slots.
            Assert.Equal(new[] { 5, -1, -1, -1 }, data.CurrentHero.getEquipIds());
            Assert.Equal(550, data.CurrentPet.configId);
            Assert.Equal(-1, data.tail);
            // signDataNew stays a string; its character at index 1 is '1'.
            Assert.Equal('1', data.signDataNew[1]);
            Assert.Equal(2, data.Items.Single(i => i.itemId == 10030).count);
            Assert.Equal(new List<int> { 3, 4 }, data.OpenedTreasureBoxes);
            Assert.Equal(600u, data.TaskStatuses[0].task);
            Assert.Equal(12, data.checkInData.weekDaysStr);
            Assert.Equal(4, data.rankTask.val);
            Assert.Equal(-1, data.MistInfo.stage);
        }

        [Fact]
        public void PvpResult_LoggedAsText_IsReadAsRankResult()
        {
            string matchDatas = "{\"matchDatas\":[{\"id\":10001,\"finished\":true,\"finishOrder\":0,\"point\":520,\"pointAdd\":20," +
                                "\"Rewards\":[{\"id\":10006,\"quantity\":3}]}]}";
            // SerializeObject on a string yields a quoted JSON string with its inner quotes
            // escaped, so content is read as plain text.
            string json = "{\"Success\":true,\"logs\":[{\"type\":0,\"content\":" + SimpleJson.SerializeObject(matchDatas) + "}]}";

            LogRewardResult logged = new JsonDeserializer().Deserialize<LogRewardResult>(json);
            // The content text goes through a second deserializer pass to get the match data.
            RankPVPResult rank = new JsonDeserializer().Deserialize<RankPVPResult>(logged.logs[0].content);

            // The player's entry is picked by id, not by position; the id is unsigned, hence
            // 10001u.
            MatchDataExtra mine = rank.matchDatas.First(s => s.id == 10001u);
            Assert.Equal(20, mine.pointAdd);
            Assert.Equal(3, mine.Rewards.Single().quantity);
        }
    }
}
