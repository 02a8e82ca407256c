using UnityEngine;

namespace BaitAndEquipment
{
    /// <summary>
    /// The panel by the right VR hand about the fish in it; it hands itself to that hand's controller.
    /// </summary>
    public class FishHighlightPanel : MonoBehaviour
    {
        void Start()
        {
            GetComponentInParent<VRControllerFishingRight>().SetHighlightPanel(this);
        }
    }
}
