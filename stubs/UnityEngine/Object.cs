// Part of the stand-in for the Unity engine: Object (fake null, Destroy, Instantiate and its deep clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = Interlocked.Increment(ref lastId);
        string objName;
        internal bool destroyed;

        // A destroyed object, or a component made with `new` and never attached, is "null" as in Unity.
        internal bool Alive => !destroyed && !(this is Component c && c.go is null);

        public string name
        {
            get => this is Component c && c.go is not null ? c.go.name : objName;
            set { if (this is Component c && c.go is not null) c.go.name = value; else objName = value; }
        }

        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || !a.Alive, bn = b is null || !b.Alive;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public static void Destroy(Object obj)
        {
            if (obj is not null && !obj.destroyed) Engine.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Only this one overload exists in this stub, while Unity also takes a position, rotation
        /// or parent for the clone.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is null || !original.Alive) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return (T)(Object)Cloner.Clone(new[] { go }, true, out _)[0];
            if (original is Component comp)
            {
                Cloner.Clone(new[] { comp.gameObject }, true, out var map);
                return (T)map[comp];
            }
            // Any other Object type, such as a Material, throws here, while Unity's Instantiate
            // copies any Object.
            throw new ArgumentException("Only GameObjects and Components can be instantiated here.");
        }
    }

    // Deep clone of object trees: used by Instantiate and by Engine.LoadScene.
    internal static class Cloner
    {
        internal static List<GameObject> Clone(IList<GameObject> sources, bool cloneSuffix, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var clones = new List<GameObject>();
            foreach (var src in sources) clones.Add(Build(src, null, map, pairs));
            foreach (var (s, d) in pairs) CopyState(s, d, map);
            foreach (var c in clones)
            {
                if (cloneSuffix) c.name += "(Clone)";
                Engine.roots.Add(c.transform);
            }
            foreach (var c in clones) Engine.SyncTree(c);
            return clones;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false) { activeSelfField = src.activeSelfField };
            if (parent is not null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            for (int i = 1; i < src.components.Count; i++)
            {
                var s = src.components[i];
                var c = (Component)Activator.CreateInstance(s.GetType(), true);
                go.Attach(c);
                map[s] = c;
                pairs.Add((s, c));
            }
            foreach (var child in src.transform.children) Build(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyState(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Transform st)
            {
                var dt = (Transform)dst;
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                if (st is RectTransform sr && dt is RectTransform dr) dr.sizeDelta = sr.sizeDelta;
                return;
            }
            if (src is Behaviour sb) ((Behaviour)dst).enabledField = sb.enabledField;
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !(IsSerialized(f) && IsSerializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, !engine));
                }
            }
        }

        // Unity serializes public fields and [SerializeField] private ones, neither static, readonly nor [NonSerialized].
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute))
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            return t.Assembly == typeof(Object).Assembly && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsElement(Type t) => !t.IsArray && !t.IsGenericType && IsSerializable(t);

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, bool script)
        {
            switch (v)
            {
                case null:
                    // Unity's serializer never leaves a string, list or serializable class null.
                    if (!script) return null;
                    if (type == typeof(string)) return "";
                    if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                    if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type)) return null;
                    return Activator.CreateInstance(type, true);
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.Clone(x => x is Object xo && map.TryGetValue(xo, out var xm) ? xm : x);
                case string: return v;
                case Array a:
                    var arr = Array.CreateInstance(type.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map, script), i);
                    return arr;
                case IList l when type.IsGenericType:
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var x in l) list.Add(CopyValue(x, type.GetGenericArguments()[0], map, script));
                    return list;
            }
            if (type.IsValueType || !script) return v;
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(v), type);
        }
    }
}
