// Stand-in for Unity's IMGUI Event: the scripts only name it (a using alias); no GUI events happen without a device.
namespace UnityEngine
{
    public sealed class Event { }
}
