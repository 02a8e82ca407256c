// Stand-in of the VRTK plug-in: the VR pointers and controller events (the host raises them through the On... methods; no device is read).
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public class VRTK_UICanvas : MonoBehaviour
    {
    }

    public class VRTK_UIPointer : MonoBehaviour
    {
        // Lets the UI pointers reach the canvas.
        public static void SetWorldCanvas(Canvas canvas)
        {
            if (!canvas.GetComponent<VRTK_UICanvas>()) canvas.gameObject.AddComponent<VRTK_UICanvas>();
        }
    }

    public struct ControllerInteractionEventArgs
    {
        public Vector2 touchpadAxis;
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public event ControllerInteractionEventHandler TouchpadAxisChanged, ButtonAPressed;

        public void OnTouchpadAxisChanged(ControllerInteractionEventArgs e) { TouchpadAxisChanged?.Invoke(this, e); }
        public void OnButtonAPressed(ControllerInteractionEventArgs e) { ButtonAPressed?.Invoke(this, e); }
    }

    public class VRTK_ControllerActions : MonoBehaviour
    {
        // The pulses the controller was told to give, oldest first.
        public readonly List<ushort> pulses = new List<ushort>();

        public void TriggerHapticPulse(ushort strength) { pulses.Add(strength); }
    }

    public struct DestinationMarkerEventArgs
    {
        public Transform target;
    }

    public delegate void DestinationMarkerEventHandler(object sender, DestinationMarkerEventArgs e);

    // The beam from the controller; the host tells it what the beam enters and leaves.
    public class VRTK_SimplePointer : MonoBehaviour
    {
        public GameObject pointerObject;

        public event DestinationMarkerEventHandler DestinationMarkerEnter, DestinationMarkerExit;

        void Awake()
        {
            pointerObject = new GameObject(name + "_SimplePointer");
            pointerObject.transform.SetParent(transform, false);
        }

        public void OnDestinationMarkerEnter(DestinationMarkerEventArgs e) { DestinationMarkerEnter?.Invoke(this, e); }
        public void OnDestinationMarkerExit(DestinationMarkerEventArgs e) { DestinationMarkerExit?.Invoke(this, e); }
    }
}
