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
        Prefab("CharacterSetup", go =>
        {
            var setup = go.AddComponent<CharacterSetup>();
            setup.colors = new[] { Item<CustomizationColor>("FFFFFF") };
            setup.colors[0].color = Color.white;
            setup.skins = new[] { Item<CustomizationSkin>("DefaultSkin") };
            setup.skins[0].isMale = true;
            setup.hats = new[] { Item<CustomizationHat>("DefaultHat") };
            setup.charms = new[] { Item<CustomizationCharm>("DefaultCharm") };
        });
        Prefab("Levels/MapData", go => go.AddComponent<MapData>().depthGradient = new Gradient());
    }

    static T Item<T>(string id) where T : CustomizationObject
    {
        var item = ScriptableObject.CreateInstance<T>();
        item.id = id;
        return item;
    }

    /// <summary>
    /// Registers a prefab built under an inactive root, so its components wake only in copies.
    /// </summary>
    public static GameObject Prefab(string path, Action<GameObject> build)
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        go.SetActive(false);
        build(go);
        Resources.Add(path, go);
        go.SetActive(true);
        return go;
    }
}
