using System;

// The server's clock: set from the server's unix time at login, then running on with real time. Times are UTC
// (the menus add 8 hours to show Beijing time). Before login it is the machine's UTC time.
public static class ClientTime
{
    private static TimeSpan offset = TimeSpan.Zero;

    public static DateTime Now
    {
        get
        {
            return DateTime.UtcNow + offset;
        }
    }

    public static void setTime(long serverUnixTime)
    {
        offset = DateTime.MinValue.FromUnixTime(serverUnixTime) - DateTime.UtcNow;
    }
}
