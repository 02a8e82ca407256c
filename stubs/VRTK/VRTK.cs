// Stand-in of the VRTK plug-in: the VR pointers and controller events (no device is read).
namespace VRTK
{
    public class VRTK_UICanvas : UnityEngine.MonoBehaviour
    {
    }
}
