// Test helper: one game client started as the host starts it (scene layout, frame loop), on simulated
// frames, against the game server's stand-in, which runs once in this process on a free loopback port.
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests;

using Xunit;

public class Client
{
    public static readonly string Url;
    static readonly HttpClient http = new HttpClient();
    public readonly Host Host = new Host();

    static Client()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + port));
        HostProgram.StartServer(port.ToString());
        Url = "http://127.0.0.1:" + port + "/gtl";
        foreach (Type type in typeof(GlobalData).Assembly.GetTypes())
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly && !type.IsGenericTypeDefinition) statics[f] = Copy(f.GetValue(null), new Dictionary<object, object>());
    }

    static readonly Dictionary<FieldInfo, object> statics = new Dictionary<FieldInfo, object>();
    static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>A deep copy of a static's value, so that every test starts from the values a new process has.</summary>
    static object Copy(object value, Dictionary<object, object> done)
    {
        if (value == null || value is string || value is Delegate || value is Type || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
        if (done.TryGetValue(value, out object copy)) return copy;
        copy = memberwiseClone.Invoke(value, null);
        done[value] = copy;
        if (copy is Array array)
        {
            for (int i = 0; i < array.Length; i++) array.SetValue(Copy(array.GetValue(i), done), i);
            return copy;
        }
        for (Type t = value.GetType(); t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.FieldType.IsPrimitive) f.SetValue(copy, Copy(f.GetValue(value), done));
        return copy;
    }

    /// <summary>A fresh start: the server's rooms and users, the game's statics, the scene and the saved files.</summary>
    public static Client Boot(string savedUser = null)
    {
        WebSocketService.Instance.close(); // the last test's socket: its close must not reach this test
        ResetServer();
        ResetStatics();
        Engine.Reset();
        string data = Application.persistentDataPath;
        foreach (string file in Directory.GetFiles(data)) File.Delete(file);
        if (savedUser != null) File.WriteAllText(Path.Combine(data, "system.properties"), "username=" + savedUser + "\npassword=123456\n");
        Client client = new Client();
        client.Host.Boot();
        client.Frames(1);
        return client;
    }

    public static void ResetServer()
    {
        lock (G.Lock)
        {
            foreach (Conn conn in G.Conns.Values) conn.Close();
            G.Conns.Clear();
            G.ByWsid.Clear();
            G.Rooms.Clear();
            G.Actions.Clear();
            G.NextRoomNo = 1001;
            G.NextAi = 1;
            G.VersionOverride = null;
            G.Load(G.DataDir);
        }
    }

    /// <summary>Sets every static field of the game back to its first value, as a new process has them.</summary>
    static void ResetStatics()
    {
        foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, Copy(s.Value, new Dictionary<object, object>()));
    }

    public void Frames(int n, float dt = 0.05f)
    {
        for (int i = 0; i < n; i++) Host.Frame(dt);
    }

    /// <summary>Runs frames (simulated time, real time for the network) until the condition holds.</summary>
    public void Until(Func<bool> condition, string what, float seconds = 15)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) Assert.Fail("timed out waiting for " + what + "\n" + Screen);
            Host.Frame(0.05f);
            Thread.Sleep(5);
        }
    }

    /// <summary>Lets simulated seconds pass.</summary>
    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
        {
            Host.Frame(0.05f);
            Thread.Sleep(1);
        }
    }

    public string Screen => Host.Show();

    public bool Shows(string text) => Screen.Contains(text);

    public void Run(string command)
    {
        Assert.True(Host.Run(command));
    }

    public void Click(string path)
    {
        Assert.True(Engine.Click(Host.Find(path)), "click " + path);
        Frames(1);
    }

    public void Type(string path, string text)
    {
        Run("type " + path + " " + text);
        Frames(1);
    }

    public GameObject Find(string path) => Host.Find(path);

    public T Get<T>(string path) => Host.Find(path).GetComponent<T>();

    /// <summary>Logs in from LoginPanel and waits for MainPanel.</summary>
    public void Login(string user, string password = "123456")
    {
        Until(() => UIManager.Instance.IsPanel("login"), "the login panel");
        Type("usernameInput", user);
        Type("passwordInput", password);
        Click("LoginBtn");
        Until(() => UIManager.Instance.IsPanel("main"), "the main panel");
    }

    /// <summary>Sends any message (MsgInfo JSON) to a user's socket through the stand-in's push endpoint.</summary>
    public static void Push(string email, string type, string dataJson)
    {
        Post("/test/push?email=" + email, "{\"type\":\"" + type + "\",\"data\":" + dataJson + "}");
    }

    public static string Post(string path, string json)
    {
        HttpResponseMessage res = http.PostAsync(Url + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
        return res.Content.ReadAsStringAsync().Result;
    }

    public static string Get(string path) => http.GetStringAsync(Url + path).Result;
}
