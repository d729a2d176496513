// Stand-in for Unity's uGUI (UnityEngine.UI). Three scripts import it (UserConfig.cs, LevelSelectMenu.cs, Buff101.cs)
// but use none of its types (the menus are NGUI), so it holds only a marker that makes the namespace exist.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}
