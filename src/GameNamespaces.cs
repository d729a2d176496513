// Namespaces of the game's other modules (platform, protocol, rank, tool libraries) that some scripts import, but
// from which they use nothing: each keeps only this marker so that the imports resolve. The comment beside each
// names the scripts that import it.
namespace URunFramework // UltimateGameManager.cs, StroyManager.cs, ClientSync.cs, ClientSyncTime.cs, UserAttrManager.cs
{
    /// <summary>
    /// An empty internal class is enough to make the namespace exist and adds nothing usable to it.
    /// Removing one of these makes the using lines of the scripts named beside it fail to compile.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace URunFramework.UI.MsgBox // StroyManager.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URP // DiamondBuyCoinBar.cs, DisStamiaTime.cs, EffectOnToggle.cs, FlyEnergy.cs, DisFightInformation.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace com.lanrivel.ur.protos // ConditionBase.cs, ConditionType103.cs, ConditionType108.cs and 2 more
{
    internal static class NamespaceMarker
    {
    }
}

namespace UZ.PVPES // SeasonTaskMenuLogic2.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace UZ.Data // SeasonTaskMenuLogic2.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URRank // SeasonTaskMenuLogic2.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URPlatformPublic // UIshowSeasonTaskInfo.cs, UIshowLadderShop.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URPlatformSDK // SelectLevelMenu.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URSharedLogic // SelectLevelMenu.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URotate // TaskBarMenu.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URashClient // UNetWorkServer.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URRapidJson // TipMenuBeforeBattle.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace URGeneralLogic // TipMenuLogic.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace SparkPlugins // LevelSelectMenuLogic.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace SparkLib.Command // ServerBattleManager.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace Assets.Script.Values // URTCPClient.cs
{
    internal static class NamespaceMarker
    {
    }
}

namespace TableConfig // PortraitScrollView.cs, PrepareBagMenuLogic.cs
{
    internal static class NamespaceMarker
    {
    }
}
