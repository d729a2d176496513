// Stand-in for the REST API of the ultimate (black-man) game's menu (UltimateGameLogic): its open times. Its rank rows
// are the ranking group (api/pvprankgroup/simple, Api.cs), its black task's reward api/ranktask (ApiTask.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        // the black-man races open every day at these Beijing hours (start, end, start, end)
        private static readonly int[] UltimateHours = { 12, 14, 20, 22 };

        private void AddUltimateHandlers()
        {
            api["api/ultimategame"] = UltimateGame;
        }

        // GetUltimateGameConfig (no parameters): the open times (unix seconds, start and end) of today's and
        // tomorrow's black-man races, Beijing time; the whole game has none, it is always open
        private object UltimateGame(Call call)
        {
            if (call.Args.Count != 0)
            {
                return null;
            }
            DateTime today = DateTimeOffset.FromUnixTimeSeconds(Now()).UtcDateTime.AddHours(8).Date;
            return new UltimateGameOpenTime
            {
                WholeGame = new List<long>(),
                UltimateGame = Enumerable.Range(0, 2).SelectMany(day => UltimateHours.Select(hour =>
                    new DateTimeOffset(today.AddDays(day).AddHours(hour - 8), TimeSpan.Zero).ToUnixTimeSeconds())).ToList(),
            };
        }
    }
}
