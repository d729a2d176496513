/// <summary>
/// Rule popup that, on start, shows its label's text three times on separate lines.
/// </summary>
public class UltimateGameRuleLogic : URMenuBase
{
    public UILabel TxtDesc;

    public override void onStart()
    {
        base.onStart();
        TxtDesc.text = TxtDesc.text + "\n" + TxtDesc.text + "\n" + TxtDesc.text;
    }
}
