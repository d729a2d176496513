/// <summary>
/// One skin record from the skin config, reached through HeroSkinConfig.
/// </summary>
public class OneSkinData
{
    public string ani { get; set; }

    public string name { get; set; }

    public int heroID { get; set; }

    public string description { get; set; }
}
