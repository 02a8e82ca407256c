// Stand-in of the SteamVR plugin: the headset device and the render settings.
using UnityEngine;

public class SteamVR
{
    static SteamVR device;

    public static SteamVR instance => device ??= new SteamVR();

    public string hmd_TrackingSystemName { get; set; } = "lighthouse";
}

public class SteamVR_Render : MonoBehaviour
{
    static SteamVR_Render active;

    public static SteamVR_Render instance
    {
        get
        {
            if (active == null) active = new GameObject("SteamVR_Render").AddComponent<SteamVR_Render>();
            return active;
        }
    }

    public Valve.VR.ETrackingUniverseOrigin trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseStanding;
}

namespace Valve.VR
{
    public enum ETrackingUniverseOrigin { TrackingUniverseSeated, TrackingUniverseStanding, TrackingUniverseRawAndUncalibrated }
}

// Namespaces of a referenced assembly exist only with a type in them; this one is empty otherwise.
namespace Valve.VR.InteractionSystem { internal static class NamespaceMarker { } }
