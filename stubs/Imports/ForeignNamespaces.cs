// Stand-ins for outside namespaces that some scripts import without using anything from them (libraries and
// tools of other projects that are not part of this game). Each holds only a marker that makes the namespace exist,
// so the `using` lines resolve; the comment beside each names the scripts that import it.

namespace dataConvert.DB2TEXT // PetConfigData.cs, PropConfigData.cs and 4 more
{
    internal static class NamespaceMarker { }
}

namespace MS.Utility // RaceStartCountDown.cs, WaitLoopAni.cs, RMDEMO_finishMenuLogic.cs
{
    internal static class NamespaceMarker { }
}

namespace MS.BIRT // RMDEMO_finishMenuLogic.cs
{
    internal static class NamespaceMarker { }
}

namespace Os // RMDEMO_finishMenuLogic.cs
{
    internal static class NamespaceMarker { }
}

namespace uScript // UIShowDailyTaskItem.cs, UIShowGrowthTask.cs
{
    internal static class NamespaceMarker { }
}

namespace Rainbow // PauseMenuLogicPVP.cs, PauseMenuLogicPVE.cs
{
    internal static class NamespaceMarker { }
}

namespace Protocol // TrigGetNewTask.cs, TrigMoveCamAndPlayAnim.cs
{
    internal static class NamespaceMarker { }
}

namespace LIBWebAPIProtocol // MatchPanelUI.cs, URTCPClient.cs
{
    internal static class NamespaceMarker { }
}

namespace Util // URTCPClient.cs
{
    internal static class NamespaceMarker { }
}

namespace Sprites.Values // URTCPClient.cs
{
    internal static class NamespaceMarker { }
}

namespace Sprites.Resources // URTCPClient.cs
{
    internal static class NamespaceMarker { }
}

namespace Sprites.Models // URTCPClient.cs
{
    internal static class NamespaceMarker { }
}

namespace Schemas.Protobuf // URTCPClient.cs
{
    internal static class NamespaceMarker { }
}

namespace ResouceReload // URTCPClient.cs
{
    internal static class NamespaceMarker { }
}

namespace SharedLibrary.GameLogic // EquipMenuItemLogic.cs
{
    internal static class NamespaceMarker { }
}

namespace Pd // TaskBarMenu.cs
{
    internal static class NamespaceMarker { }
}

namespace Notifications // TaskBarMenu.cs
{
    internal static class NamespaceMarker { }
}

namespace Msg // LoginChargeMenu.cs
{
    internal static class NamespaceMarker { }
}

namespace lulo // GiftBoxMenuLogic.cs
{
    internal static class NamespaceMarker { }
}

namespace DragonNest // GiftBoxMenuLogic.cs
{
    internal static class NamespaceMarker { }
}

namespace Cower // UserData.cs
{
    internal static class NamespaceMarker { }
}

namespace URPBase // UserData.cs
{
    internal static class NamespaceMarker { }
}

namespace CommonData // SelectLevelMenu.cs
{
    internal static class NamespaceMarker { }
}
