// Stand-in of the SteamVR plugin: the headset, the tracked controllers (the host presses their buttons through the On... methods) and the render settings.
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class SteamVR
{
    static SteamVR device;

    public static SteamVR instance => device ??= new SteamVR();

    public string hmd_TrackingSystemName { get; set; } = "lighthouse";
}

public class SteamVR_Render : MonoBehaviour
{
    static SteamVR_Render active;
    SteamVR_Camera external;

    public static SteamVR_Render instance
    {
        get
        {
            if (active == null) active = new GameObject("SteamVR_Render").AddComponent<SteamVR_Render>();
            return active;
        }
    }

    public Valve.VR.ETrackingUniverseOrigin trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseStanding;

    public void SetExternalCamera(SteamVR_Camera camera) { external = camera; }

    // The camera the headset renders through: the one set, else the first in the scene.
    public static SteamVR_Camera Top() => active != null && active.external != null ? active.external : FindObjectOfType<SteamVR_Camera>();
}

// The headset's camera: on the head object, under the play area (origin) that carries the player.
public class SteamVR_Camera : MonoBehaviour
{
    public Transform head => transform;
    public Transform offset => transform;
    public Transform origin => transform.parent != null ? transform.parent : transform;
}

public struct ClickedEventArgs
{
    public uint controllerIndex;
    public float padX, padY;
}

public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);

public class SteamVR_TrackedController : MonoBehaviour
{
    public uint controllerIndex;
    public VRControllerState_t controllerState;

    public event ClickedEventHandler MenuButtonClicked, TriggerClicked, TriggerUnclicked, PadClicked, PadUnclicked, Gripped, Ungripped;

    public void OnMenuClicked(ClickedEventArgs e) { MenuButtonClicked?.Invoke(this, e); }
    public void OnTriggerClicked(ClickedEventArgs e) { TriggerClicked?.Invoke(this, e); }
    public void OnTriggerUnclicked(ClickedEventArgs e) { TriggerUnclicked?.Invoke(this, e); }
    public void OnPadClicked(ClickedEventArgs e) { PadClicked?.Invoke(this, e); }
    public void OnPadUnclicked(ClickedEventArgs e) { PadUnclicked?.Invoke(this, e); }
}

public static class SteamVR_Controller
{
    public enum DeviceRelation { FarthestRight }

    public class Device
    {
        // The pulses the device was told to give, oldest first.
        public readonly List<ushort> pulses = new List<ushort>();

        public void TriggerHapticPulse(ushort durationMicroSec, EVRButtonId buttonId) { pulses.Add(durationMicroSec); }
    }

    static readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();

    public static Device Input(int deviceIndex)
    {
        if (!devices.TryGetValue(deviceIndex, out Device device)) devices[deviceIndex] = device = new Device();
        return device;
    }

    // The tracked controller farthest to the headset's right (to the world's +x with no headset), -1 with none.
    public static int GetDeviceIndex(DeviceRelation relation)
    {
        SteamVR_Camera camera = SteamVR_Render.Top();
        int index = -1;
        float best = float.MinValue;
        foreach (SteamVR_TrackedController controller in Object.FindObjectsOfType<SteamVR_TrackedController>())
        {
            Vector3 position = controller.transform.position;
            float right = camera != null ? Vector3.Dot(position - camera.head.position, camera.head.right) : position.x;
            if (right > best)
            {
                best = right;
                index = (int)controller.controllerIndex;
            }
        }
        return index;
    }
}

namespace Valve.VR
{
    public enum ETrackingUniverseOrigin { TrackingUniverseSeated, TrackingUniverseStanding, TrackingUniverseRawAndUncalibrated }

    public enum EVRButtonId { k_EButton_Axis0 = 32 }

    public struct VRControllerAxis_t
    {
        public float y;
    }

    public struct VRControllerState_t
    {
        public VRControllerAxis_t rAxis0;
    }
}

// Namespaces of a referenced assembly exist only with a type in them; this one is empty otherwise.
namespace Valve.VR.InteractionSystem { internal static class NamespaceMarker { } }
