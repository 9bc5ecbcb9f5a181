// Part of the stand-in for the Unity engine: Resources, assets and the reader of the plain-text layouts (README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.Events;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, List<GameObject>> layouts = new Dictionary<string, List<GameObject>>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool assembliesLoaded;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject))
            {
                var file = LoadLayout(path);
                return file is { Count: > 0 } ? file[0] : null;
            }
            return LoadAsset(path, systemTypeInstance);
        }

        // Everything of that type under the folder, subfolders included, in path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Engine.ResourcesPath, path);
            if (!Directory.Exists(dir)) return Array.Empty<T>();
            var found = new List<T>();
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (f.EndsWith(".meta") || f.EndsWith(".layout") != (typeof(T) == typeof(GameObject))) continue;
                var rel = Path.GetRelativePath(Engine.ResourcesPath, f).Replace('\\', '/');
                if (Load(rel[..^Path.GetExtension(rel).Length], typeof(T)) is T t) found.Add(t);
            }
            return found.ToArray();
        }

        internal static void ClearCache()
        {
            layouts.Clear();
            assets.Clear();
        }

        // The roots of Resources/<path>.layout, read once: prefab objects outside the scene.
        internal static List<GameObject> LoadLayout(string path)
        {
            path = path.Replace('\\', '/');
            if (layouts.TryGetValue(path, out var roots)) return roots;
            var file = Path.Combine(Engine.ResourcesPath, path + ".layout");
            if (!File.Exists(file)) return null;
            layouts[path] = roots = new List<GameObject>();
            new LayoutReader(path, roots).Read(File.ReadAllLines(file));
            return roots;
        }

        // A blank placeholder named after its file, when any file <path>.* exists; the same object for the same path.
        static Object LoadAsset(string path, Type type)
        {
            var key = type.FullName + ":" + path;
            if (assets.TryGetValue(key, out var cached)) return cached;
            var full = Path.Combine(Engine.ResourcesPath, path);
            var dir = Path.GetDirectoryName(full);
            var name = Path.GetFileName(full);
            var file = Directory.Exists(dir) && name.Length > 0
                ? Directory.EnumerateFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".layout") && !f.EndsWith(".meta"))
                : null;
            if (file is null) return null;
            // Only these four types get a placeholder here, so any other type, such as TextAsset
            // or Texture2D, gives null even when the file exists, unlike Unity, which loads it.
            // The placeholders hold none of the file's content: a Sprite, VideoClip or Material is
            // empty, and an AudioClip carries only a length and no samples.
            Object asset = type == typeof(Sprite) ? new Sprite()
                : type == typeof(AudioClip) ? new AudioClip { length = WavLength(file) }
                : type == typeof(VideoClip) ? new VideoClip()
                : type == typeof(Material) ? new Material()
                : null;
            if (asset is not null) asset.name = name;
            return assets[key] = asset;
        }

        // Seconds of a .wav from its header (data size / byte rate); 1 s for anything else.
        static float WavLength(string file)
        {
            if (!file.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) return 1;
            try
            {
                var b = File.ReadAllBytes(file);
                if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 1;
                int byteRate = 0;
                for (int i = 12; i + 8 <= b.Length;)
                {
                    var id = Encoding.ASCII.GetString(b, i, 4);
                    int size = BitConverter.ToInt32(b, i + 4);
                    if (id == "fmt " && i + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, i + 16);
                    else if (id == "data" && byteRate > 0) return size / (float)byteRate;
                    i += 8 + size + (size & 1);
                }
            }
            catch (Exception) { }
            return 1;
        }

        // A component class by its simple name: the engine's first, then every loaded assembly's (the game is "Game").
        internal static Type FindComponentType(string name)
        {
            if (types.TryGetValue(name, out var type)) return type;
            if (!assembliesLoaded)
            {
                assembliesLoaded = true;
                foreach (var n in new[] { "Game", "DOTween" })
                    try { Assembly.Load(n); } catch (Exception) { }
            }
            bool Fits(Type t) => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType;
            type = typeof(Object).Assembly.GetTypes().FirstOrDefault(Fits)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf).FirstOrDefault(Fits);
            return types[name] = type;
        }

        static Type[] TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t is not null).ToArray(); }
        }
    }

    // Reads one layout file into prefab objects: objects and components, then the keys, then the by-name bindings.
    internal sealed class LayoutReader
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        readonly string path;
        readonly List<GameObject> roots;
        readonly Dictionary<Component, HashSet<string>> setKeys = new Dictionary<Component, HashSet<string>>(ReferenceEqualityComparer.Instance);

        internal LayoutReader(string path, List<GameObject> roots) { this.path = path; this.roots = roots; }

        internal void Read(string[] lines)
        {
            var sets = new List<(Component c, string key, string value, int line)>();
            var stack = new List<GameObject>();
            bool wasSilent = UnityEventBase.silent;
            UnityEventBase.silent = true;
            try
            {
                for (int n = 0; n < lines.Length; n++)
                {
                    var body = lines[n].Trim();
                    if (body.Length == 0 || body[0] == '#') continue;
                    int depth = Math.Min((lines[n].Length - lines[n].TrimStart(' ').Length) / 2, stack.Count);
                    bool inactive = body[0] == '-';
                    if (inactive) body = body[1..].TrimStart();
                    if (body.EndsWith(" :")) body = body[..^2];
                    int sep = body.IndexOf(" : ", StringComparison.Ordinal);
                    var go = new GameObject(sep < 0 ? body : body[..sep].Trim(), true) { activeSelfField = !inactive };
                    stack.RemoveRange(depth, stack.Count - depth);
                    if (depth == 0) roots.Add(go);
                    else
                    {
                        go.transform.parentT = stack[depth - 1].transform;
                        stack[depth - 1].transform.children.Add(go.transform);
                    }
                    stack.Add(go);
                    if (sep < 0) continue;
                    foreach (var (typeName, pairs) in ParseComponents(body[(sep + 3)..]))
                    {
                        var type = Resources.FindComponentType(typeName);
                        if (type is null) { Error(n, "unknown component " + typeName); continue; }
                        var c = go.AddComponent(type);
                        foreach (var (k, v) in pairs) sets.Add((c, k, v, n));
                    }
                }
                foreach (var (c, key, value, n) in sets)
                {
                    try { Set(c, key, value); Keys(c).Add(key); }
                    catch (Exception e) { Error(n, $"{c.GetType().Name}.{key}: {(e is TargetInvocationException t ? t.InnerException : e).Message}"); }
                }
                foreach (var go in Bfs(roots)) foreach (var c in go.components) if (IsScript(c.GetType())) AutoBind(c);
            }
            finally { UnityEventBase.silent = wasSilent; }
        }

        void Error(int line, string message) => Debug.LogError($"{path}.layout:{line + 1}: {message}");
        HashSet<string> Keys(Component c) => setKeys.TryGetValue(c, out var k) ? k : setKeys[c] = new HashSet<string>();
        static bool IsScript(Type t) => t.Assembly != typeof(Object).Assembly;

        // "Image Button{onClick=A.b key=value}" -> (Image, []), (Button, [(onClick, A.b), (key, value)])
        static List<(string, List<(string, string)>)> ParseComponents(string s)
        {
            var list = new List<(string, List<(string, string)>)>();
            for (int i = 0; i < s.Length;)
            {
                if (s[i] == ' ') { i++; continue; }
                int start = i;
                while (i < s.Length && s[i] != ' ' && s[i] != '{') i++;
                var pairs = new List<(string, string)>();
                list.Add((s[start..i], pairs));
                if (i >= s.Length || s[i] != '{') continue;
                int end = Top(s, i + 1, '}');
                if (end < 0) end = s.Length;
                foreach (var kv in Split(s[(i + 1)..end], ' '))
                {
                    int eq = kv.IndexOf('=');
                    if (eq > 0) pairs.Add((kv[..eq], kv[(eq + 1)..]));
                }
                i = end + 1;
            }
            return list;
        }

        // Index of the first `stop` outside quotes and brackets, from `from`; -1 when none.
        static int Top(string s, int from, char stop)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = from; i < s.Length; i++)
            {
                char ch = s[i];
                if (quoted) { if (ch == '\\') i++; else if (ch == '"') quoted = false; }
                else if (ch == '"') quoted = true;
                else if (depth == 0 && ch == stop) return i;
                else if (ch == '[' || ch == '(' || ch == '{') depth++;
                else if (ch == ']' || ch == ')' || ch == '}') depth--;
            }
            return -1;
        }

        static List<string> Split(string s, char sep)
        {
            var parts = new List<string>();
            int start = 0, i;
            while ((i = Top(s, start, sep)) >= 0) { parts.Add(s[start..i].Trim()); start = i + 1; }
            parts.Add(s[start..].Trim());
            parts.RemoveAll(p => p.Length == 0);
            return parts;
        }

        static string Unquote(string raw)
        {
            raw = raw.Trim();
            if (raw.Length < 2 || raw[0] != '"' || raw[^1] != '"') return raw;
            var sb = new StringBuilder();
            for (int i = 1; i < raw.Length - 1; i++)
            {
                char ch = raw[i];
                if (ch == '\\' && i + 1 < raw.Length - 1)
                {
                    ch = raw[++i];
                    ch = ch == 'n' ? '\n' : ch == 't' ? '\t' : ch == 'r' ? '\r' : ch;
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        static float[] Floats(string raw) => raw.Split(',').Select(x => float.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();

        void Set(Component c, string key, string raw)
        {
            if (c is Transform tr)
            {
                var v = Floats(raw);
                if (key == "pos") tr.localPosition = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
                else if (key == "size" && tr is RectTransform rt) rt.sizeDelta = new Vector2(v[0], v[1]);
                else if (key == "scale") tr.localScale = v.Length == 1 ? Vector3.one * v[0] : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 1);
                else throw new Exception("unknown key");
                return;
            }
            var member = FindMember(c.GetType(), key) ?? throw new Exception("no such serialized field");
            var type = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEventBase)(member is FieldInfo fe ? fe.GetValue(c) : ((PropertyInfo)member).GetValue(c));
                if (ev is null)
                {
                    ev = (UnityEventBase)Activator.CreateInstance(type, true);
                    SetMember(member, c, ev);
                }
                AddListeners(ev, raw, c.gameObject);
            }
            else SetMember(member, c, Convert(raw, type, c.gameObject));
        }

        static void SetMember(MemberInfo m, object target, object value)
        {
            if (m is FieldInfo f) f.SetValue(target, value);
            else ((PropertyInfo)m).SetValue(target, value);
        }

        // Scripts: their serialized fields. Engine components: any field or property of that name.
        static MemberInfo FindMember(Type t, string key)
        {
            for (; t is not null && t != typeof(Component); t = t.BaseType)
            {
                bool engine = !IsScript(t);
                var f = t.GetField(key, All);
                if (f is not null && (engine || Cloner.IsSerialized(f))) return f;
                var p = engine ? t.GetProperty(key, All) : null;
                if (p is not null) return p;
            }
            return null;
        }

        object Convert(string raw, Type t, GameObject owner)
        {
            raw = raw.Trim();
            if (raw == "null" && !t.IsValueType) return null;
            if (t == typeof(string)) return Unquote(raw);
            if (t == typeof(bool)) return bool.Parse(raw);
            if (t.IsEnum) return Enum.Parse(t, raw, true);
            if (t.IsPrimitive) return System.Convert.ChangeType(double.Parse(raw, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2)) { var v = Floats(raw); return new Vector2(v[0], v[1]); }
            if (t == typeof(Vector3)) { var v = Floats(raw); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0); }
            if (t == typeof(Quaternion)) { var v = Floats(raw); return Quaternion.Euler(v[0], v[1], v[2]); }
            if (t == typeof(Color)) return ParseColor(raw);
            var element = ElementType(t);
            if (element is not null)
            {
                var items = raw.StartsWith('[') && raw.EndsWith(']') ? Split(raw[1..^1], ',') : new List<string> { raw };
                var list = t.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    var v = Convert(items[i], element, owner);
                    if (t.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (raw.StartsWith('@'))
                {
                    var go = Resolve(raw[1..], owner) ?? throw new Exception("no object " + raw);
                    return t == typeof(GameObject) ? go : go.GetComponent(t) ?? throw new Exception($"{raw} has no {t.Name}");
                }
                var asset = Resources.Load(Unquote(raw), t);
                if (asset is null) Debug.LogWarning($"{path}.layout: no {t.Name} at {raw}");
                return asset;
            }
            return JsonConvert.DeserializeObject(raw, t);
        }

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static Color ParseColor(string raw)
        {
            if (!raw.StartsWith('#'))
            {
                var v = Floats(raw);
                return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1);
            }
            float Hex(int i) => System.Convert.ToInt32(raw.Substring(1 + 2 * i, 2), 16) / 255f;
            return new Color(Hex(0), Hex(1), Hex(2), raw.Length >= 9 ? Hex(3) : 1);
        }

        // "@path/from/root" (the root of this object's tree; "@" alone is that root), else a path from a root's name.
        GameObject Resolve(string p, GameObject owner)
        {
            var root = owner;
            while (root.transform.parentT is not null) root = root.transform.parentT.go;
            if (p.Length == 0) return root;
            var t = root.transform.Find(p);
            if (t is not null) return t.go;
            var parts = p.Split('/', 2);
            foreach (var r in roots)
            {
                if (r.name != parts[0]) continue;
                t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
                if (t is not null) return t.go;
            }
            return null;
        }

        // Persistent listeners: "Comp.method", "Comp.method(arg)" or "@path>Comp.method(arg)", joined by ';'.
        void AddListeners(UnityEventBase ev, string raw, GameObject owner)
        {
            foreach (var part in Split(raw, ';'))
            {
                var p = part;
                GameObject at = null;
                if (p.StartsWith('@'))
                {
                    int gt = p.IndexOf('>');
                    at = Resolve(p[1..gt], owner) ?? throw new Exception("no object " + p[..gt]);
                    p = p[(gt + 1)..];
                }
                int paren = p.IndexOf('(');
                var head = paren < 0 ? p : p[..paren];
                var arg = paren < 0 ? null : p[(paren + 1)..p.LastIndexOf(')')].Trim();
                if (arg == "") arg = null;
                int dot = head.LastIndexOf('.');
                string compName = head[..dot].Trim(), methodName = head[(dot + 1)..].Trim();
                object target = null;
                for (var g = at ?? owner; g is not null && target is null; g = at is null ? g.transform.parentT?.go : null)
                    target = ByTypeName(g, compName);
                if (target is null) throw new Exception($"no {compName} for {part}");
                var method = ListenerMethod(target.GetType(), methodName, arg is null ? 0 : 1)
                    ?? (arg is null ? ListenerMethod(target.GetType(), methodName, 1) : null)
                    ?? throw new Exception($"no method {compName}.{methodName} taking {(arg is null ? "no" : "one")} argument");
                var value = arg is null ? null : Convert(arg, method.GetParameters()[0].ParameterType, owner);
                ev.persistent.Add(new PersistentCall { target = target, method = method, arg = value, hasArg = arg is not null });
            }
        }

        static object ByTypeName(GameObject g, string name)
        {
            if (name == "GameObject") return g;
            foreach (var c in g.components)
                for (var t = c.GetType(); t is not null; t = t.BaseType)
                    if (t.Name == name) return c;
            return null;
        }

        static MethodInfo ListenerMethod(Type type, string name, int argc)
        {
            for (var t = type; t is not null; t = t.BaseType)
                foreach (var m in t.GetMethods(All))
                    if (m.Name == name && m.GetParameters().Length == argc) return m;
            return null;
        }

        // Object fields a line leaves unset bind by name, as the inspector did: breadth-first in the
        // script's own subtree, then in the whole file. An array or list takes the children of that object.
        void AutoBind(Component c)
        {
            var keys = Keys(c);
            for (var t = c.GetType(); IsScript(t); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (!Cloner.IsSerialized(f) || keys.Contains(f.Name)) continue;
                    var element = ElementType(f.FieldType);
                    if (!IsRefType(element ?? f.FieldType)) continue;
                    var go = Bfs(new[] { c.gameObject }).FirstOrDefault(g => g.name == f.Name)
                        ?? Bfs(roots).FirstOrDefault(g => g.name == f.Name);
                    if (go is null) continue;
                    if (element is null)
                    {
                        var v = Ref(go, f.FieldType);
                        if (v is not null) f.SetValue(c, v);
                        continue;
                    }
                    var items = go.transform.children.Select(ch => Ref(ch.go, element)).Where(x => x is not null).ToList();
                    var list = f.FieldType.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(f.FieldType);
                    for (int i = 0; i < items.Count; i++) { if (f.FieldType.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                    f.SetValue(c, list);
                }
        }

        static bool IsRefType(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        static object Ref(GameObject go, Type t) => t == typeof(GameObject) ? go : go.GetComponent(t);

        static IEnumerable<GameObject> Bfs(IEnumerable<GameObject> starts)
        {
            var queue = new Queue<GameObject>(starts);
            while (queue.Count > 0)
            {
                var g = queue.Dequeue();
                yield return g;
                foreach (var ch in g.transform.children) queue.Enqueue(ch.go);
            }
        }
    }
}
