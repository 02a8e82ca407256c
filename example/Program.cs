// The host's part of a built player: registers the prefabs that boot loads (as the player's data
// holds them; sounds are blank placeholders), puts Game in the first scene and runs 60 frames a
// second until the process is stopped.
using System;
using System.Threading;
using IceEngine;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        RegisterAssets();
        new GameObject("Game").AddComponent<Game>();
        while (true)
        {
            StandIn.Tick(1 / 60f);
            Thread.Sleep(1000 / 60);
        }
    }

    public static void RegisterAssets()
    {
        Prefab("MyNetworkManager", go => go.AddComponent<MyNetworkManager>());
        Prefab("SoundEffects", go => go.AddComponent<SoundTable>().music = new[] { new AudioClip() });
    }

    static void Prefab(string path, Action<GameObject> build)
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        go.SetActive(false);
        build(go);
        Resources.Add(path, go);
        go.SetActive(true);
    }
}
