// Stand-in for the U8 SDK (com.u8.sdk, the channel sign-in and billing SDK). The scripts import the namespace
// (SelectUserImgBar.cs, SelectStoneMenuLogic.cs) but call nothing from it, so it holds only a marker.
namespace com.u8.sdk
{
    internal static class NamespaceMarker { }
}
