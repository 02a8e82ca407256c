/*
 * Exposes the right and left controller objects as public references.
 */
using UnityEngine;

public class VRControllerHolder : MonoBehaviour
{
    public GameObject controllerRight;
    public GameObject controllerLeft;
}
