// Stand-in for LitJson. The scripts import LitJson (URTCPClient.cs, ServerBattleManager.cs) and Common.LitJson
// (UIShowCostItem.cs) but call nothing from them, so each holds only a marker that makes the namespace exist.
namespace LitJson
{
    internal static class NamespaceMarker { }
}

namespace Common.LitJson
{
    internal static class NamespaceMarker { }
}
