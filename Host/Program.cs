// The host: does the engine's part and no more. Loads the scene layout, runs the frame loop in real
// time and carries out typed commands on it (see README, "Playing from the host").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class HostProgram
{
    public static int Main(string[] args)
    {
        if (args.Contains("--properties")) { Properties.Main(args); return 0; }
        Console.OutputEncoding = Encoding.UTF8;
        int server = Array.IndexOf(args, "--server");
        if (server >= 0) StartServer(args.ElementAtOrDefault(server + 1) ?? "5080");
        if (args.Contains("--test")) GlobalData.ISTEST = true;
        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            commands.Enqueue("quit");
        }) { IsBackground = true }.Start();

        Host host = new Host();
        host.Boot();
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            host.Frame((float)(now - last));
            last = now;
            if (host.Busy || !commands.TryDequeue(out string command))
            {
                Thread.Sleep(15);
                continue;
            }
            Console.WriteLine("> " + command);
            if (!host.Run(command)) break;
        }
        Environment.Exit(0);
        return 0;
    }

    /// <summary>Starts the game server's stand-in in this process on a loopback port and points the client at it.</summary>
    public static void StartServer(string port)
    {
        string url = "http://127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("GAME_SERVER_IP", "127.0.0.1:" + port + "/gtl");
        new Thread(() => typeof(Api).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--urls", url } })) { IsBackground = true }.Start();
        using HttpClient client = new HttpClient();
        for (int i = 0; i < 100; i++)
        {
            try { client.GetAsync(url + "/gtl/version/getVersion?").Wait(); return; }
            catch (Exception) { Thread.Sleep(100); }
        }
        throw new Exception("the game server did not start on " + url);
    }
}

/// <summary>One game client on the engine stand-in, driven by text commands.</summary>
public class Host
{
    float waitUntil;
    // A gesture's input, one step set before each coming frame.
    readonly Queue<Action> gesture = new Queue<Action>();
    public bool Busy => Time.time < waitUntil || gesture.Count > 0;

    public void Boot()
    {
        Engine.LoadScene("Scene");
    }

    public void Frame(float dt)
    {
        if (gesture.Count > 0) gesture.Dequeue()();
        Engine.Step(dt);
        if (held != null && !Busy)
        {
            Engine.PointerUp(held);
            held = null;
        }
    }

    GameObject held;

    /// <summary>Carries out one command; false on quit.</summary>
    public bool Run(string command)
    {
        string[] words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                case "show": Console.Write(Show()); break;
                case "wait": waitUntil = Time.time + float.Parse(words[1]); break;
                case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                case "click": Say(Hold(Find(words[1]), 0), "not clickable: " + words[1]); break;
                case "hold": Say(Hold(Find(words[1]), words.Length > 2 ? float.Parse(words[2]) : 1), "not clickable: " + words[1]); break;
                case "type": Type(Find(words[1]), words.Length > 2 ? words[2] : ""); break;
                case "drag": Drag(Find(words[1]), words[2]); break;
                case "pinch": Pinch(Find(words[1]), float.Parse(words[2])); break;
                case "send": SendMessage(words[1], words[2]); break;
                case "gyro": Engine.SetGravity(Vector(words[1])); break;
                default: Console.WriteLine("commands: show | click P | hold P [s] | type P TEXT | drag P X,Y|P2 | pinch P D | key K | wait S | send OBJ METHOD ARG | gyro X,Y,Z | quit"); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("! " + e.Message);
        }
        return true;
    }

    static void Say(bool ok, string message)
    {
        if (!ok) Console.WriteLine("! " + message);
    }

    // Presses now; the release (a click when it is still over the object) comes after the next frame
    // that has passed the held time, as with a finger.
    bool Hold(GameObject target, float seconds)
    {
        if (!Engine.PointerDown(target)) return false;
        waitUntil = Time.time + seconds;
        held = target;
        return true;
    }

    /// <summary>The phone's UnitySendMessage: calls the method on the components of the object so named.</summary>
    static void SendMessage(string objectName, string rest)
    {
        string[] words = rest.Split(' ', 2);
        GameObject target = GameObject.Find(objectName) ?? throw new Exception("no object " + objectName);
        foreach (Component c in target.components)
            c.GetType().GetMethod(words[0])?.Invoke(c, new object[] { words.ElementAtOrDefault(1) ?? "" });
    }

    static void Type(GameObject target, string text)
    {
        Dropdown dropdown = target.GetComponent<Dropdown>();
        if (dropdown != null)
        {
            dropdown.value = int.Parse(text);
            return;
        }
        InputField field = target.GetComponent<InputField>();
        if (field == null) throw new Exception(target.name + " is no input field");
        Engine.Click(target);
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    // The finger rests on the object for a frame before it moves, as on a phone.
    void Drag(GameObject target, string to)
    {
        Vector3 world = to.Contains(',') ? Vector(to) : Find(to).transform.position;
        gesture.Enqueue(() => Engine.SetTouches(new Touch { position = Engine.ScreenPosition(target), phase = TouchPhase.Began }));
        gesture.Enqueue(() => Engine.Drag(target, new Vector2(world.x + Screen.width / 2, world.y + Screen.height / 2)));
    }

    // Two fingers on the object, 200 apart, move `apart` further apart (negative: together) over five frames.
    void Pinch(GameObject target, float apart)
    {
        Vector2 at = Engine.ScreenPosition(target);
        for (int i = 0; i <= 5; i++)
        {
            Vector2 half = new Vector2(100 + apart * i / 10, 0);
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            gesture.Enqueue(() => Engine.SetTouches(new Touch { position = at - half, phase = phase }, new Touch { position = at + half, phase = phase }));
        }
    }

    static Vector3 Vector(string text)
    {
        float[] v = text.Split(',').Select(float.Parse).ToArray();
        return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
    }

    /// <summary>
    /// An active object by the end of its path ("loginBtn", "LoginPanel/loginBtn", "handView/#2" for the third
    /// child); "(Clone)" may be left out. Where several match, the one in the top-most panel or overlay.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        GameObject found = null;
        foreach (GameObject go in Active(GameObject.Find("Root/Canvas").transform))
        {
            Transform t = go.transform;
            bool match = true;
            for (int i = parts.Length - 1; i >= 0 && match; i--, t = t.parent)
                match = t != null && (Plain(t.gameObject.name) == parts[i] || parts[i] == "#" + t.GetSiblingIndex());
            if (match) found = go;
        }
        return found ?? throw new Exception("no active object " + path);
    }

    static string Plain(string name)
    {
        return name.Replace("(Clone)", "");
    }

    static IEnumerable<GameObject> Active(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            yield return child.gameObject;
            foreach (GameObject go in Active(child)) yield return go;
        }
    }

    /// <summary>The screen as text: the active objects under the canvas with their texts, sprites and buttons.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        Transform canvas = GameObject.Find("Root/Canvas").transform;
        for (int i = 0; i < canvas.childCount; i++) Show(canvas.GetChild(i), 0, sb);
        return sb.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf) return;
        StringBuilder line = new StringBuilder();
        Text text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text)) line.Append(" \"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"");
        InputField field = t.GetComponent<InputField>();
        if (field != null) line.Append(" [input \"" + field.text + "\"]");
        Dropdown dropdown = t.GetComponent<Dropdown>();
        if (dropdown != null) line.Append(" [dropdown " + dropdown.value + "]");
        Image image = t.GetComponent<Image>();
        if (image != null && image.sprite != null) line.Append(" <" + image.sprite.name + ">");
        if (image != null && (image.color.r < 1 || image.color.g < 1 || image.color.b < 1)) line.Append(" {" + (int)(image.color.r * 255) + "," + (int)(image.color.g * 255) + "," + (int)(image.color.b * 255) + "}");
        UnityEngine.Video.VideoPlayer video = t.GetComponent<UnityEngine.Video.VideoPlayer>();
        if (video != null && video.isPlaying) line.Append(" [playing " + video.clip.name + "]");
        if (t.GetComponent<Button>() != null) line.Append(" [button]");
        int mark = sb.Length;
        sb.Append(new string(' ', depth * 2) + Plain(t.gameObject.name) + line + "\n");
        int before = sb.Length;
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, sb);
        if (line.Length == 0 && sb.Length == before) sb.Length = mark;
    }
}
