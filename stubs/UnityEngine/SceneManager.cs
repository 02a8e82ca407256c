// Stand-in of the Unity engine: scene loading; scenes are built by actions the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode)> pending = new List<(string, LoadSceneMode)>();

        public static void AddScene(string name, Action build) { scenes[name] = build; }

        /// <summary>
        /// Unlike Unity, which loads scenes listed in the build settings, this stub knows only
        /// names given to AddScene, and each load waits for RunPending to run.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (scenes.ContainsKey(name)) pending.Add((name, mode));
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        internal static void RunPending()
        {
            foreach (var load in pending.ToArray())
            {
                pending.Remove(load);
                if (load.mode == LoadSceneMode.Single)
                    foreach (GameObject go in StandIn.objects.ToArray())
                        if (go.tf.parentT == null && !go.dontDestroy) StandIn.DestroyNow(go);
                try { scenes[load.name](); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Clear()
        {
            scenes.Clear();
            pending.Clear();
        }
    }
}
