using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's side for tests: a fresh engine and data folder, the player's prefabs, and a web
/// proxy on this machine that answers every request the game makes.
/// </summary>
static class Host
{
    static readonly TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
    public static string ProxyAnswer = "";

    static Host()
    {
        proxy.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
        Task.Run(Serve);
    }

    static async Task Serve()
    {
        while (true)
        {
            using (var client = await proxy.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream);
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                byte[] body = Encoding.UTF8.GetBytes(ProxyAnswer);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(head);
                await stream.WriteAsync(body);
            }
        }
    }

    public static void NewEngine()
    {
        StandIn.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        PlayerPrefs.DeleteAll();
        Program.RegisterAssets();
    }

    public static Game Boot()
    {
        NewEngine();
        return StartGame();
    }

    public static Game StartGame()
    {
        return new GameObject("Game").AddComponent<Game>();
    }

    /// <summary>
    /// Registers a prefab built under an inactive root, so its components wake only in copies.
    /// </summary>
    public static GameObject Prefab(string path, Action<GameObject> build)
    {
        var go = new GameObject(path);
        go.SetActive(false);
        build(go);
        Resources.Add(path, go);
        go.SetActive(true);
        return go;
    }

    public static T Child<T>(GameObject parent, string name = "child") where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            StandIn.Tick(1 / 60f);
        }
    }
}
