/// <summary>
/// One row of TrigAiToRandomJump: the AIs whose AITag is jumpTag jump there with a chance of jumpRandom percent.
/// </summary>
[System.Serializable]
public class AIJump
{
    public string jumpTag;
    public float jumpRandom = 100;
}
