using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The icons of a map: the player, the market, the start area and the button for the map's details.
/// </summary>
public class MapIconContainer : MonoBehaviour
{
    public GameObject playerIcon;
    public GameObject marketIcon;
    public GameObject startAreaIcon;
    public Button infoButton;
}
