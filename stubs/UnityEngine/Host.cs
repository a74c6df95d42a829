// Host side of the engine stand-in: the frame loop, scenes built in code, prefabs, input and records for tests and the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every Step advances Time.time by this fixed 0.02 seconds, whereas Unity's frame time
        /// varies from frame to frame.
        /// </summary>
        public const float DeltaTime = 0.02f;
        public static List<string> ResourceFolders = new List<string>();
        public static string PlayerPrefsFile;
        public static Vector3 MousePosition;
        public static List<string> Logs = new List<string>();
        public static bool QuitRequested;
        public static List<string> OpenedUrls = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string methodName, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly bool[] mouseWanted = new bool[3], mouseNow = new bool[3], mouseBefore = new bool[3];
        internal static bool cloning;
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<(string sceneName, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static bool inFrame;

        static Host() { Reset(); }

        /// <summary>Destroys everything and starts a fresh world with an empty scene and a new PlayerPrefs file.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear(); prefabs.Clear();
            pendingAwake.Clear(); destroyQueue.Clear(); pendingLoads.Clear(); Logs.Clear(); OpenedUrls.Clear();
            building = 0; inFrame = false; cloning = false; QuitRequested = false;
            Array.Clear(mouseWanted, 0, 3); Array.Clear(mouseNow, 0, 3); Array.Clear(mouseBefore, 0, 3);
            MousePosition = Vector3.zero;
            Time.time = 0; Time.frameCount = 0;
            ResourceFolders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
            Resources.cache.Clear();
            PlayerPrefsFile = Path.Combine(Path.GetTempPath(), "unity-prefs-" + Guid.NewGuid().ToString("N") + ".json");
            PlayerPrefs.values = null;
            SceneManager.active = new Scene("");
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        /// <summary>Makes prefab an asset: out of the scene, never awake; build it inside Host.Build so it never wakes.</summary>
        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            prefab.asset = true;
            foreach (var t in prefab.GetComponentsInChildren<Transform>(true)) objects.Remove(t.gameObject);
            prefabs[resourcesPath] = prefab;
        }
        public static void SetMouseButton(int button, bool down) => mouseWanted[button] = down;

        /// <summary>Runs build as a scene load does: Awake and OnEnable come after every object and field is set.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { if (--building == 0) FlushAwake(); }
        }

        public static void MouseOver(GameObject go)
        {
            var box = go.GetComponent<BoxCollider2D>();
            MousePosition = Camera.main.WorldToScreenPoint(box ? box.bounds.center : go.transform.position);
        }

        public static void Click(GameObject go)
        {
            MouseOver(go);
            SetMouseButton(0, true);
            Step();
            SetMouseButton(0, false);
            Step();
        }

        /// <summary>A click the event system delivers: only to an active, enabled and interactable control.</summary>
        public static bool ClickUI(UI.Selectable control)
        {
            if (!control.isActiveAndEnabled || !control.IsInteractable()) return false;
            if (EventSystems.EventSystem.current) EventSystems.EventSystem.current.SetSelectedGameObject(control.gameObject);
            try { control.Press(); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        /// <summary>Types text into a field and ends the edit, as a user typing and pressing Enter.</summary>
        public static bool Type(UI.InputField field, string text)
        {
            if (!field.isActiveAndEnabled || !field.IsInteractable()) return false;
            try { field.text = text; }
            catch (Exception e) { Debug.LogException(e); }
            try { field.onEndEdit.Invoke(text); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        public static void Step(int frames = 1)
        {
            for (int f = 0; f < frames; f++)
            {
                inFrame = true;
                Time.frameCount++;
                Time.time += DeltaTime;
                for (int b = 0; b < 3; b++) { mouseBefore[b] = mouseNow[b]; mouseNow[b] = mouseWanted[b]; }
                foreach (var c in Live().Where(c => c.awoken && !c.started))
                {
                    c.started = true;
                    if (Call(c, "Start") is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
                }
                foreach (var c in Live().Where(c => c.started)) Call(c, "Update");
                foreach (var i in invokes.Where(i => i.time <= Time.time + 1e-5f).ToList())
                {
                    invokes.Remove(i);
                    if (i.owner) Call(i.owner, i.methodName, true);
                }
                RunCoroutines(false);
                foreach (var c in Live().Where(c => c.started)) Call(c, "LateUpdate");
                RunCoroutines(true);
                inFrame = false;
                foreach (var d in destroyQueue.Where(d => d.time <= Time.time + 1e-5f).ToList())
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.obj);
                }
                foreach (var load in pendingLoads.Where(l => l.op.allowSceneActivation).ToList())
                {
                    pendingLoads.Remove(load);
                    LoadNow(load.sceneName, load.op);
                }
            }
        }

        static IEnumerable<Component> Live() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).ToList()
                .Where(c => !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled));

        static void RunCoroutines(bool endOfFrame)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (var c in coroutines.ToList())
                if (c.Ready(endOfFrame)) c.Advance();
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static object Call(Component c, string name, bool required = false)
        {
            var m = Find(c.GetType(), name);
            if (m == null)
            {
                if (required) Debug.LogError("Trying to Invoke method: " + c.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Added(Component c)
        {
            if (building > 0 || cloning) pendingAwake.Add(c);
            else Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed || c.awoken || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Call(c, "Awake");
            if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) Call(c, "OnEnable");
        }

        static void FlushAwake()
        {
            var list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var c in list) Wake(c);
        }

        internal static void ActiveChanged(Component c, bool nowActive)
        {
            if (nowActive) { if (!c.awoken) Wake(c); else if (!(c is Behaviour b) || b.enabled) Call(c, "OnEnable"); return; }
            coroutines.Where(r => r.owner == (object)c).ToList().ForEach(r => r.done = true);
            if (c.awoken && (!(c is Behaviour b2) || b2.enabled)) Call(c, "OnDisable");
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            // A Destroy with no delay made outside Step takes effect at once, before the call
            // returns; Unity always defers Destroy to the end of the current frame.
            if (t <= 0 && !inFrame) DestroyNow(obj);
            else destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Finish(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
                return;
            }
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            bool wasActive = go.activeInHierarchy;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (var comp in go.components.ToList()) Finish(comp, wasActive);
            go.destroyed = true;
            go.transform.SetParent(null, false);
            objects.Remove(go);
        }

        static void Finish(Component c, bool wasActive)
        {
            if (c.awoken && wasActive && (!(c is Behaviour b) || b.enabled)) Call(c, "OnDisable");
            if (c.awoken) Call(c, "OnDestroy");
            coroutines.Where(r => r.owner == (object)c).ToList().ForEach(r => r.done = true);
            invokes.RemoveAll(i => i.owner == (object)c);
            c.destroyed = true;
        }

        internal static AsyncOperation Load(string name)
        {
            var op = new AsyncOperation();
            // A load requested outside Step runs at once, so the scene is built before Load
            // returns; Unity's scene loading does not finish until the next frame.
            if (inFrame) pendingLoads.Add((name, op));
            else LoadNow(name, op);
            return op;
        }

        static void LoadNow(string name, AsyncOperation op)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
            var scene = new Scene(name);
            SceneManager.active = scene;
            if (scenes.TryGetValue(name, out var build)) Build(build);
            else Debug.LogWarning("Scene '" + name + "' has no builder; loaded empty.");
            op.Complete();
            SceneManager.RaiseLoaded(scene);
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool outer = !cloning;
            cloning = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
            }
            finally { if (outer) cloning = false; }
            if (outer && building == 0) FlushAwake();
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = go;
            foreach (var comp in source.components)
                map[comp] = go.AddComponent(comp.GetType());
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool engine = t.Assembly == typeof(Host).Assembly;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.DeclaringType == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion)) continue;
                    var value = f.GetValue(from);
                    // The copy gets a new empty event, so listeners set in the inspector are lost;
                    // Unity's Instantiate keeps such persistent listeners on the copy.
                    if (value is Events.UnityEventBase) value = Activator.CreateInstance(f.FieldType);
                    f.SetValue(to, Remap(value, map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        internal static void Quit()
        {
            QuitRequested = true;
            foreach (var c in objects.SelectMany(g => g.components).ToList()) Call(c, "OnApplicationQuit");
        }
    }
}
