/*
 * Holds two lists of open times, one for the whole game and one for the ultimate game, built from
 * Unix timestamps in a config. Instance creates the single object on first use with empty lists.
 * SetOpenTime replaces both lists instead of appending to them.
 */
using System;
using System.Collections.Generic;
using URunFramework;
using RalbeTia.Models;

public class UltimateGameManager
{
    public List<DateTime> WholeOpenTime { get; private set; }
    public List<DateTime> UltimateOpenTime { get; private set; }
    private static UltimateGameManager _instance;
    public static UltimateGameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UltimateGameManager();
                _instance.WholeOpenTime = new List<DateTime>();
                _instance.UltimateOpenTime = new List<DateTime>();
            }
            return _instance;
        }
    }

    public void SetOpenTime(UltimateGameOpenTime config)
    {
        WholeOpenTime = new List<DateTime>();
        UltimateOpenTime = new List<DateTime>();
        foreach (var t in config.WholeGame)
        {
            // Each timestamp goes through the FromUnixTime extension and is then shifted forward
            // eight hours.
            WholeOpenTime.Add(DateTime.MinValue.FromUnixTime(t).AddHours(8));
        }
        foreach (var t in config.UltimateGame)
        {
            UltimateOpenTime.Add(DateTime.MinValue.FromUnixTime(t).AddHours(8));
        }
    }
}
