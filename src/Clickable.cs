using UnityEngine;

/// <summary>
/// An object in the world that reacts when the player clicks it.
/// </summary>
public interface Clickable
{
    void Clicked(RaycastHit hit);
}
