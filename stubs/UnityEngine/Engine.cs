// Stand-in for the Unity engine's player loop: the scene's objects, loading a scene (through the
// builders the player registers, as Unity loads a scene file), the scene-data rule for serialized
// fields, the lifecycle messages, coroutines, Invoke, deferred Destroy and Instantiate's clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Scene builders by scene name, registered by the player (example/).</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Every exception a callback, Update or coroutine step threw (logged, the frame goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; internal set; }

        internal static bool buildingAsset;
        private static bool loading;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<GameObject> assets = new List<GameObject>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour mb, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double clockOffset, lastFrame;
        internal static double realTime, scaledTime;
        internal static int frameCount;
        internal static string activeScene = "";
        private static string pendingScene;

        // ---- the player's side ----

        /// <summary>Ends every object and restarts the clock, PlayerPrefs and input: a fresh start of the game.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.Concat(assets).ToList()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); assets.Clear(); toDestroy.Clear(); coroutines.Clear(); invokes.Clear(); Exceptions.Clear();
            pendingScene = null; activeScene = ""; QuitRequested = false; loading = false; buildingAsset = false;
            clockOffset = -clock.Elapsed.TotalSeconds; lastFrame = 0; realTime = scaledTime = 0; frameCount = 0;
            Time.timeScale = 1; Input.Reset(); PlayerPrefs.Load();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        /// <summary>Loads a scene now (the game's SceneManager.LoadScene waits for the end of the frame).</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject g in objects.Where(o => o.transform.parent == null && !o.transform.root.gameObject.keptOnLoad).ToList()) DestroyNow(g);
            foreach (GameObject g in assets.ToList()) DestroyNow(g);
            activeScene = name;
            if (!Scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: no such scene."); return; }
            loading = true;
            try { build(); }
            finally { loading = false; buildingAsset = false; }
            List<GameObject> built = objects.Concat(assets).ToList();
            foreach (GameObject g in built)
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.awoken) FillSceneData(mb, g.isAsset ? g.transform.root.SelfAndDescendants() : null);
            foreach (GameObject g in built.Where(g => !g.isAsset && g.activeInHierarchy))
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) AwakeAndEnable(mb);
        }

        /// <summary>Makes the objects that follow prefabs (assets: cloned by Instantiate, never updated).</summary>
        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

        public static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed).ToList(); }
        public static IEnumerable<Component> LiveComponents() { return LiveObjects().SelectMany(o => o.components).Where(c => !c.destroyed).ToList(); }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds + clockOffset;
            double delta = Math.Max(0, now - lastFrame);
            lastFrame = now;
            realTime = now;
            Time.deltaTime = (float)(delta * Time.timeScale);
            scaledTime += delta * Time.timeScale;
            frameCount++;
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.enabled && mb.gameObject.activeInHierarchy && mb.awoken && !mb.destroyed)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, "Update");
            RunCoroutines(false);
            foreach (var inv in invokes.Where(i => i.due <= scaledTime).ToList())
            {
                invokes.Remove(inv);
                if (inv.mb) Call(inv.mb, inv.method);
            }
            RunCoroutines(true);
            Input.EndFrame();
            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Runs frames for that many seconds of real time.</summary>
        public static void Run(double seconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            do { Frame(); Thread.Sleep(5); } while (sw.Elapsed.TotalSeconds < seconds && !QuitRequested);
        }

        /// <summary>Runs frames until the condition holds or the real-time timeout passes; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Frame();
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Moves the clock on, as if that much time had passed between two frames.</summary>
        public static void Skip(double seconds) { clockOffset += seconds; }

        public static void Tap(GameObject go) { SendAll(go.components, "OnMouseDown"); }
        public static void Focus(bool hasFocus) { SendAll(LiveComponents(), "OnApplicationFocus", hasFocus); }

        public static void Quit()
        {
            SendAll(LiveComponents(), "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        // ---- the engine's side ----

        internal static void Register(GameObject go) { (go.isAsset ? assets : objects).Add(go); }

        internal static void SetAsset(GameObject root, bool asset)
        {
            foreach (GameObject g in root.transform.SelfAndDescendants())
            {
                (asset ? objects : assets).Remove(g);
                (asset ? assets : objects).Add(g);
                g.isAsset = asset;
            }
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        internal static bool IsEngineComponent(Type type)
        {
            return type.Assembly == typeof(Engine).Assembly && typeof(Component).IsAssignableFrom(type) && type.Namespace != null
                && type.Namespace.StartsWith("UnityEngine") && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component);
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(o => o.components.ToList()).OfType<MonoBehaviour>();
        }

        /// <summary>A component as Unity makes one: its parameterless constructor, or none if it has only others.</summary>
        internal static Component NewComponent(Type type)
        {
            return (Component)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !loading && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) AwakeAndEnable(mb);
        }

        private static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        private static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (Transform t in go.transform.children.ToList())
                if (t.gameObject.active)
                    foreach (GameObject g in ActiveSubtree(t.gameObject)) yield return g;
        }

        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset || loading) return;
            foreach (GameObject g in ActiveSubtree(go).ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive) AwakeAndEnable(mb);
                    else if (mb.awoken && mb.enabled)
                    {
                        Call(mb, "OnDisable");
                        StopCoroutines(mb, c => true);
                    }
                }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject || obj is Component) toDestroy.Add(obj);
            else obj.destroyed = true;
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in g.components.ToList()) DestroyComponent(c, g.activeInHierarchy);
                    g.destroyed = true;
                    objects.Remove(g);
                    assets.Remove(g);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component comp)
            {
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active && mb.enabled) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
                StopCoroutines(mb, co => true);
                invokes.RemoveAll(i => i.mb == (object)mb);
            }
            c.destroyed = true;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (!methods.TryGetValue((type, name), out MethodInfo m))
                {
                    for (Type t = type; t != null && m == null; t = t.BaseType)
                        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                    methods[(type, name)] = m;
                }
                return m;
            }
        }

        /// <summary>Calls the message if the behaviour has it; an exception is logged and the frame goes on.</summary>
        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return null;
        }


        private static void SendAll(IEnumerable<Component> components, string name, params object[] args)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
                if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, name, args);
        }

        public static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(4)));
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        private static void Step(Coroutine co)
        {
            co.lastStep = frameCount;
            co.waiting = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); moved = false; co.stack.Clear(); }
                if (co.done) return;
                if (!moved)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is WaitForSeconds w) co.resumeAt = scaledTime + w.seconds;
                co.waiting = current;
                co.hasYielded = true;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.lastStep == frameCount) return false;
            if (w is WaitForSeconds) return scaledTime >= co.resumeAt;
            if (w is Coroutine other) return other.done;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && co.owner && Ready(co, endOfFrame)) Step(co);
            coroutines.RemoveAll(c => c.done || !c.owner);
        }

        internal static void Invoke(MonoBehaviour mb, string method, float delay) { invokes.Add((mb, method, scaledTime + delay)); }

        // ---- the scene-data rule ----

        private static bool IsSerialized(FieldInfo f)
        {
            // Unity serializes no multidimensional array.
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && !(f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t != typeof(string) && !t.IsArray && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>The scene-data rule: the editor's assignments are not shipped, so before Awake every serialized field a scene would have set gets an object (SceneValue); the game's own components only.</summary>
        private static void FillSceneData(MonoBehaviour mb, IEnumerable<GameObject> scope)
        {
            if (mb.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo f in SerializedFields(mb.GetType()))
            {
                object value = f.GetValue(mb);
                if (value is Array array && f.FieldType.IsArray)
                {
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(SceneValue(mb, f.FieldType.GetElementType(), f.Name + " " + i, scope), i);
                }
                else if (value == null || (value is Object o && o.destroyed)) f.SetValue(mb, SceneValue(mb, f.FieldType, f.Name, scope));
                else FillSerializable(value, 0);
            }
        }

        private static object SceneValue(MonoBehaviour owner, Type type, string name, IEnumerable<GameObject> scope)
        {
            bool asset = owner.gameObject.isAsset;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && IsEngineComponent(type))
            {
                GameObject child = new GameObject(name, asset);
                child.transform.SetParent(owner.transform, false);
                return type == typeof(GameObject) ? child : (object)child.GetComponent(type);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                List<Component> found = (scope ?? objects.Where(g => !g.destroyed)).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToList();
                return found.Count == 1 ? found[0] : null;
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = name;
                return blank;
            }
            return DefaultSerialized(type, 0);
        }

        private static object DefaultSerialized(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth < 7 && IsSerializableClass(type))
            {
                object instance = Activator.CreateInstance(type);
                FillSerializable(instance, depth + 1);
                return instance;
            }
            return null;
        }

        private static void FillSerializable(object instance, int depth)
        {
            Type type = instance.GetType();
            if (depth >= 7 || !IsSerializableClass(type) || type.Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object v = f.GetValue(instance);
                if (v == null) f.SetValue(instance, DefaultSerialized(f.FieldType, depth));
                else if (!f.FieldType.IsValueType && !(v is string)) FillSerializable(v, depth + 1);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, false);
            if (root.activeInHierarchy && !loading)
                foreach (GameObject g in ActiveSubtree(root).ToList())
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) AwakeAndEnable(mb);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            bool wasAsset = buildingAsset;
            buildingAsset = false;
            GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            buildingAsset = wasAsset;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition; ct.localScale = st.localScale; ct.rotation = st.rotation; ct.eulerAngles = st.eulerAngles;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                Component cc = NewComponent(c.GetType());
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st.children.ToList())
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentTransform = ct;
                ct.children.Add(cg.transform);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsStatic && (engine ? !f.IsNotSerialized : IsSerialized(f)))
                        f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
            if (v is Object) return map.TryGetValue(v, out object mapped) ? mapped : v;
            if (v is Array a && a.Rank == 1)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth < 7 && IsSerializableClass(v.GetType()))
            {
                object copy = Activator.CreateInstance(v.GetType());
                foreach (FieldInfo f in SerializedFields(v.GetType())) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal double resumeAt;
        internal int lastStep;
        internal bool done, hasYielded;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        public bool isDone { get { return done; } }
    }
}
