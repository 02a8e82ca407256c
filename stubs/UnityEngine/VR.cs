// Stand-in of the Unity engine: VR device and settings (no headset unless the host says so).
namespace UnityEngine.VR
{
    public static class VRDevice
    {
        public static bool isPresent { get; set; }
    }

    public static class VRSettings
    {
        public static bool enabled { get; set; }
    }

    public static class InputTracking
    {
        public static void Recenter() { }
    }
}
