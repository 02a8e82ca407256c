/*
 * Gives every test a fresh game: a new temporary data folder, cleared PlayerPrefs and
 * re-registered assets, then a Game object to boot it. A loopback proxy started once per run
 * answers every HttpClient request with ProxyAnswer. Wire fills a component's serialized fields
 * the way a scene would, so tests can build screens in code. The tests run one at a time because
 * they share these statics and the game's singletons.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's side for tests: a fresh engine and data folder, the player's prefabs, and a web
/// proxy on this machine that answers every request the game makes.
/// </summary>
static class Host
{
    static readonly TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// Read at reply time, so a test can change the body between requests.
    /// </summary>
    public static string ProxyAnswer = "";

    static Host()
    {
        proxy.Start();
        // Port 0 let the system pick a free port, and every HttpClient that uses the default proxy
        // now goes through this listener.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
        Task.Run(Serve);
    }

    static async Task Serve()
    {
        while (true)
        {
            // Connections are served one after another, and each gets a single answer before it is
            // closed.
            using (var client = await proxy.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream);
                // Reads lines until the blank line that ends the headers; the request's content is
                // never used.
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
        NetworkServer.Shutdown();
        StandIn.Reset();
        // A new Guid folder for each engine keeps one test's save files out of the next test.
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

    /// <summary>
    /// Fills the serialized fields as a scene would: the given values by name, then every empty
    /// component or GameObject field with a new child named after the field (a Button with an
    /// Image and a Text; the game's own components wired the same way).
    /// </summary>
    public static T Wire<T>(T target, params (string name, object value)[] values) where T : Component
    {
        // Walks from the runtime type up to MonoBehaviour, using DeclaredOnly so that each base
        // class's private fields are seen once.
        for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Given values are set by field name first, and a name given twice keeps the last
                // value.
                foreach (var (name, value) in values)
                {
                    if (field.Name == name)
                    {
                        field.SetValue(target, value);
                    }
                }
                // A field is kept if it already holds a live object, including a given one, or if
                // it is neither public nor marked SerializeField; a non-object value such as a
                // float also passes here and is then skipped by the type check.
                if ((field.GetValue(target) as Object) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                {
                    continue;
                }
                if (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    var go = new GameObject(field.Name);
                    go.transform.SetParent(target.transform, false);
                    // A Transform field gets the child's own transform, a GameObject field gets
                    // the child itself, and any other component field gets a new component of its
                    // type.
                    Component component = field.FieldType == typeof(Transform) ? go.transform : field.FieldType == typeof(GameObject) ? null : go.AddComponent(field.FieldType);
                    if (component is Button)
                    {
                        go.AddComponent<Image>();
                        go.AddComponent<Text>();
                    }
                    // Only the game's own components are wired in turn; engine components are left
                    // as they were added.
                    if (component != null && component.GetType().Assembly == typeof(Game).Assembly)
                    {
                        Wire(component);
                    }
                    field.SetValue(target, component != null ? component : go);
                }
            }
        }
        return target;
    }

    public static object Field(object target, string name)
    {
        // Looks the field up on the runtime type only, so private fields declared in a base class
        // are not found.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        // The port is read while the listener is bound and is released before returning, so the
        // caller can bind it.
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
