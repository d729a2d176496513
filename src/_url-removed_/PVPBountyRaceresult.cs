/*
 * Holds one player's bounty race result and carries it over uLink BitStreams. WriteMyClass and
 * ReadMyClass form a codec pair that handle name, gold, diamond, rank, dropped and finished in one
 * fixed order. Changing the order or types on one side without the other breaks decoding.
 */
using RalbeTia.Models;
using uLink;

public class PVPBountyRaceResult
{
    public PVPBountyRaceResult() { }

    public string name
    {
        get;
        set;
    }
    public int gold
    {
        get;
        set;
    }
    public int diamond
    {
        get;
        set;
    }
    public int rank
    {
        get;
        set;
    }
    public bool dropped
    {
        get;
        set;
    }
    public bool finished
    {
        get;
        set;
    }
    #region Serialize class
    public static void WriteMyClass(BitStream stream, object value, params object[] codecOptions)
    {
        PVPBountyRaceResult me = (PVPBountyRaceResult)value;
        stream.Write<string>(me.name);
        stream.Write<int>(me.gold);
        stream.Write<int>(me.diamond);
        stream.Write<int>(me.rank);
        stream.Write<bool>(me.dropped);
        stream.Write<bool>(me.finished);
    }
    public static object ReadMyClass(BitStream stream, params object[] codecOptions)
    {
        // Object initializer assignments run in source order, so the reads follow the write order.
        PVPBountyRaceResult result = new PVPBountyRaceResult()
        {
            name = stream.Read<string>(),
            gold = stream.Read<int>(),
            diamond = stream.Read<int>(),
            rank = stream.Read<int>(),
            dropped = stream.Read<bool>(),
            finished = stream.Read<bool>()
        };
        return result;
    }
    #endregion
}
