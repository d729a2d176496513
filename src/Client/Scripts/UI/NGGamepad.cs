// The bridge to the gamepad plug-in: while the listener is set, the pad's key events reach the object named
// listenerName (the menu "BattlePanel") as the message "onKeyDown" with JSON {KeyCode, action, controllerId}.
// The plug-in is not here (no pad is attached), so no event comes; the listener state is kept as set.
public class NGGamepad
{
    private readonly string listenerName;

    public NGGamepad(string listenerName)
    {
        this.listenerName = listenerName;
    }

    private bool listening;

    public void setListener()
    {
        listening = true;
    }

    public void removeListener()
    {
        listening = false;
    }
}
