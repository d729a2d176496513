// Stands in for uLink's utility component uLinkConsoleGUI (an on-screen log console). There is no screen here: it is a
// plain component the server can look up and enable.
public class uLinkConsoleGUI : UnityEngine.MonoBehaviour
{
}
