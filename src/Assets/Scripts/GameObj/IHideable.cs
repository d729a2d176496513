/// <summary>
/// A track object that PropBoxShowHideController shows only while the player is near it.
/// </summary>
public interface IHideable
{
    void setVisible(bool visible);
}
