using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using VRTK;

/// <summary>
/// Extension methods the game uses on engine types and strings.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// The first T on root or below it, inactive objects included.
    /// </summary>
    public static T GetComponentFromChildrenRecursive<T>(this Transform root)
    {
        T component = root.GetComponent<T>();
        if (component != null)
        {
            return component;
        }
        for (int i = 0; i < root.childCount; i++)
        {
            component = root.GetChild(i).GetComponentFromChildrenRecursive<T>();
            if (component != null)
            {
                return component;
            }
        }
        return default(T);
    }

    public static void LoadSpriteFromResources(this Image image, string resourcePath)
    {
        image.sprite = Resources.Load<Sprite>(resourcePath);
    }

    /// <summary>
    /// Lets the VR pointers reach the screen's canvases, or not.
    /// </summary>
    public static void SetVRTKRaycaster(this Component screen, bool enabled)
    {
        foreach (VRTK_UICanvas canvas in screen.GetComponentsInChildren<VRTK_UICanvas>())
        {
            canvas.enabled = enabled;
        }
    }

    /// <summary>
    /// Moves the object to the position in time seconds, after delay seconds.
    /// </summary>
    public static void MoveTo(this GameObject target, Vector3 position, float time, float delay)
    {
        iTween.MoveTo(target, iTween.Hash("position", position, "time", time, "delay", delay));
    }

    /// <summary>
    /// Moves the object by the amount in time seconds, after delay seconds.
    /// </summary>
    public static void MoveAdd(this GameObject target, Vector3 amount, float time, float delay)
    {
        iTween.MoveAdd(target, iTween.Hash("amount", amount, "time", time, "delay", delay));
    }

    /// <summary>
    /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
    /// </summary>
    public static Color HexToColor(this string hex)
    {
        hex = hex.TrimStart('#');
        byte[] bytes = Convert.FromHexString(hex.Length == 6 ? hex + "FF" : hex);
        return new Color(bytes[0] / 255f, bytes[1] / 255f, bytes[2] / 255f, bytes[3] / 255f);
    }

    /// <summary>
    /// SHA-256 of the UTF-8 text, as lower-case hex.
    /// </summary>
    public static string ToHash(this string text)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
