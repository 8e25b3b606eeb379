// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, in Unity's order: Awake then OnEnable when an object is or becomes active, Start
// before its first Update, Update each frame on active enabled behaviours (Host runs the frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";

        /// <summary>
        /// Acts at once and only on a GameObject, ignoring components; Unity destroys components
        /// too, waits until the end of the frame, and calls OnDisable and OnDestroy, which this
        /// stub never calls.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go == null) return;
            go.transform.Attach(null);
            foreach (GameObject g in go.Tree())
            {
                g.destroyed = true;
                Host.scene.Remove(g);
            }
            go.Refresh();
        }

        /// <summary>Clones the object's whole tree with its components; fields that point inside the tree point at the clones.</summary>
        public static Object Instantiate(Object original) { return Instantiate(original, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, t => { t.position = position; t.rotation = rotation; });
        }

        private static Object Instantiate(Object original, Action<Transform> place)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = source.Clone(map);
            foreach (Component c in map.Values.OfType<Component>()) c.Remap(map);
            if (place != null) place(clone.transform);
            clone.Refresh();
            return map[original];
        }

        public static T[] FindObjectsOfType<T>()
        {
            return Host.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        private bool activeSelf = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Host.scene.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (GameObject g in Tree()) g.activeSelf = state;
            Refresh();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Refresh();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Tree()) yield return g;
        }

        /// <summary>Awake and OnEnable for the behaviours of the tree that have become active.</summary>
        internal void Refresh()
        {
            foreach (GameObject g in Tree().ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (g.activeInHierarchy && !mb.awoken)
                    {
                        mb.awoken = true;
                        mb.Call("Awake");
                    }
                    bool on = g.activeInHierarchy && mb.enabled;
                    if (on && !mb.live)
                    {
                        mb.live = true;
                        mb.Call("OnEnable");
                    }
                    // A behaviour that goes off only loses live here; Unity would call OnDisable
                    // when it is disabled or its object deactivated.
                    mb.live = on;
                }
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            // The clone keeps the source's name, while Unity adds "(Clone)" to the name of the
            // root it returns.
            GameObject g = new GameObject(name);
            g.tag = tag;
            g.layer = layer;
            g.activeSelf = activeSelf;
            g.transform.localPosition = transform.localPosition;
            g.transform.localRotation = transform.localRotation;
            g.transform.localScale = transform.localScale;
            map[this] = g;
            map[transform] = g.transform;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component k = c.Copy();
                k.gameObject = g;
                g.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in transform.children) child.gameObject.Clone(map).transform.Attach(g.transform);
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal Component Copy()
        {
            // MemberwiseClone copies every field, unserialized ones too, and shares lists and
            // other reference values, while Unity copies only serialized fields and gives the
            // clone its own copies of them.
            Component c = (Component)MemberwiseClone();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) mb.awoken = mb.started = mb.live = false;
            return c;
        }

        internal void Remap(Dictionary<Object, Object> map)
        {
            if (this is Transform) return;
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(this);
                    if (v is Object && map.ContainsKey((Object)v)) f.SetValue(this, map[(Object)v]);
                    Array a = v as Array;
                    if (a == null || !typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())) continue;
                    a = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++)
                    {
                        Object e = a.GetValue(i) as Object;
                        if (e != null && map.ContainsKey(e)) a.SetValue(map[e], i);
                    }
                    f.SetValue(this, a);
                }
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                if (gameObject != null) gameObject.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        internal void Call(string method)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(this, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return;
            }
        }

        public void Invoke(string methodName, float time) { Host.Later(this, methodName, time); }

        public void StartCoroutine(IEnumerator routine) { Host.Step(routine); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
