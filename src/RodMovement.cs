using IceEngine;
using UnityEngine;

/// <summary>
/// The reel of the user's rod: it lets the line down to a depth and winds it in again, the faster
/// the more power the equipped rod has.
/// </summary>
public class RodMovement : MonoBehaviour
{
    const float METERS_PER_SECOND = 1f;

    public float Depth { get; private set; }

    public float MetersPerSecond
    {
        get
        {
            bool equipped = UserPlayerConfigure.Instance.UserInventory.equipped.TryGetValue(ItemManager.ROD, out int rod);
            return METERS_PER_SECOND * (equipped ? ItemManager.Instance.GetItem(rod).power : 1f);
        }
    }

    public void SetDepth(float depth)
    {
        Depth = depth;
    }
}
