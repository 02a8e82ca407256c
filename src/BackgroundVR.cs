/*
 * Sets up the VR backdrop: makes sure a skybox exists, spawns the background prefab under
 * ScreenManager, and hands its SteamVR camera to SteamVR_Render as the external camera. One frame
 * later it yaws the camera rig so the headset faces a fixed heading, and Remove tears down the
 * prefab and the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorvaDex;
using VRTK;
using Valve.VR;
using UnityEngine.Serialization;

public class BackgroundVR : MonoBehaviour
{
    GameObject bg;
    GameObject controllerRight;
    GameObject controllerLeft;

    private void Start()
    {
        if (RenderSettings.skybox == null)
        {
            Material mat = Resources.Load("VR/VR_Sky") as Material;
            if (mat == null)
            {
                Debug.LogError("Missing sky material, tried loading VR/VR_Sky");
            }
            else
            {
                RenderSettings.skybox = mat;
            }
        }

        bg = Instantiate(Resources.Load<GameObject>("VR/VR_Background"));
        bg.transform.SetParent(ScreenManager.Instance.transform);
        controllerLeft = bg.GetComponent<VRControllerHolder>().controllerLeft;
        controllerRight = bg.GetComponent<VRControllerHolder>().controllerRight;

        // Assigns a fresh copy of the sky material, so later changes to the skybox do not touch
        // the loaded asset.
        RenderSettings.skybox = Instantiate(Resources.Load<Material>("VR/VR_Sky"));
        
        SteamVR_Render.instance.SetExternalCamera(bg.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>());

        StartCoroutine(RotateCameraRig());
    }

    IEnumerator RotateCameraRig()
    {
        yield return null;

        Transform camerarig = SteamVR_Render.Top().origin;
        Transform goggles = SteamVR_Render.Top().head;
        Vector3 goggleForward = goggles.forward;
        goggleForward.y = 0;
        // This is the signed yaw of the head against world forward, positive toward +x. Rotating
        // the rig by 25 minus that leaves the head at 25 degrees, so a head at 40 gets -15.
        float angle = Vector3.Angle(goggleForward, Vector3.forward);
        if (goggleForward.x < 0)
        {
            angle = -angle;
        }

        camerarig.Rotate(0, -angle + 25, 0);
    }

    public void Remove()
    {
        // Once the background is gone, a second call returns early.
        if (!bg)
            return;

        Destroy(ScreenManager.Instance.GetComponent<BackgroundVR>());
        Destroy(bg);
    }
}
