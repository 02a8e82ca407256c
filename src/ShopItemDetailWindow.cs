using UnityEngine;

/// <summary>
/// The shop's window with the details of one item.
/// </summary>
public class ShopItemDetailWindow : MonoBehaviour
{
}
