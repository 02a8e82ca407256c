using System;
using UnityEngine;

/// <summary>
/// The camera that follows the player; it tells when it has jumped to a new place.
/// </summary>
public class FollowCamera : MonoBehaviour
{
    public static event Action onTeleport = () => { };
}
