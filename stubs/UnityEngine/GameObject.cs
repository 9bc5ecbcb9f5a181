// Part of the stand-in for the Unity engine: GameObject and Component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isPrefab;

        // A new object is an active root of the scene, with its RectTransform.
        public GameObject() : this("New Game Object", false) { Engine.roots.Add(transform); }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            // Every object gets a RectTransform here, where Unity gives a new GameObject a plain
            // Transform.
            Attach(new RectTransform());
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        internal bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parentT is null || transform.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            if (!isPrefab) Engine.SyncTree(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && !isPrefab) Engine.Sync(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        // Like Unity: without '/', any active object of the scene; with a path, from a root object down.
        public static GameObject Find(string name)
        {
            if (!name.Contains('/'))
            {
                foreach (var go in Engine.SceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var root in Engine.roots.ToArray())
            {
                if (root.go.name != parts[0]) continue;
                var t = parts.Length > 1 ? root.Find(parts[1]) : root;
                if (t is not null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
    }
}
