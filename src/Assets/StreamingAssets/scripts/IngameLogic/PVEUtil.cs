using System.Collections.Generic;

/// <summary>
/// Values shared by the race set-ups.
/// </summary>
public static class PVEUtil
{
    /// <summary>
    /// Prop ids excepted for the AI runners of a black-man race (copied to EscapeRunner.addItemExceptionalId);
    /// none by default.
    /// </summary>
    public static List<int> testNotUseProp = new List<int>();
}
