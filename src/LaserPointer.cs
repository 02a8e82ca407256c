/*
 * Draws the laser as a line whose length follows the laser transform's z scale each frame and
 * whose width tracks the rig scale.
 */
using UnityEngine;
using VRTK;
using Valve.VR;

public class LaserPointer : MonoBehaviour
{
    LineRenderer line;
    [SerializeField] Transform laser;
    [SerializeField] float startWidth;

    private void Start()
    {
        line = transform.GetComponentFromChildrenRecursive<LineRenderer>();
        FollowCamera.onTeleport += Resize;

        Resize();
    }

    private void OnDestroy()
    {
        FollowCamera.onTeleport -= Resize;
    }

    private void Update()
    {
        line.SetPosition(1, Vector3.forward * laser.localScale.z);
    }

    void Resize()
    {
        // Width scales with the rig's world y scale, so startWidth 0.01 at scale 2 gives 0.02, and
        // it is recomputed on each teleport.
        float f = startWidth * SteamVR_Render.Top().offset.lossyScale.y;
        line.SetWidth(f, f);
    }
}
