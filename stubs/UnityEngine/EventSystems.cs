// Stand-in of the Unity engine: the UI event system.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public int pixelDragThreshold { get; set; } = 10;
    }

    public class StandaloneInputModule : Behaviour
    {
        public bool forceModuleActive { get; set; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }
}
