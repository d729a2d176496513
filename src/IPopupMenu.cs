// A menu that URExtensions.DoBack pops from the login queue marks itself as popped up (not opened by the player).
public interface IPopupMenu
{
    bool IsPopup { get; set; }
}
