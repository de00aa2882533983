// Stand-in for the Unity engine (not Unity's code): the player loop, the lifecycle messages,
// coroutines and Invoke, Instantiate, deferred Destroy, scene loading and the asset registry.
// Host is not a Unity type: it is the little the host program (play/, the tests) needs to drive
// the stand-in, in place of Unity's player, scene files and asset database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Host
    {
        public static float frameLength = 1f / 60f;
        public static string dataPath = "data";
        public static string resourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static bool quitRequested;
        public static string activeScene;
        public static Action<string> log = Console.WriteLine;
        public static readonly List<string> logged = new List<string>();
        public static readonly List<Exception> errors = new List<Exception>();
        public static Action physicsStep = Physics.Step;
        public static Transform viewCamera;
        public static Vector2 viewHalfSize = new Vector2(20f, 12f);

        internal static int buildingPrefab;
        static int buildingScene;
        static int nextOrder;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingOperation;

        enum Phase { Fixed, Update, EndOfFrame }

        public static void Log(string line)
        {
            logged.Add(line);
            log?.Invoke(line);
        }

        // ---- registry of scenes and assets ----

        public static void RegisterScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build);
            else scenes.Add((name, build));
        }

        public static void RegisterResource(string path, Func<Object> make) { resources[path] = make; }

        /// <summary>A prefab template: built once, never ticks, cloned by Instantiate.</summary>
        public static GameObject Prefab(string key, Func<GameObject> build)
        {
            GameObject go;
            if (!prefabs.TryGetValue(key, out go) || go == null)
            {
                buildingPrefab++;
                try { go = build(); }
                finally { buildingPrefab--; }
                prefabs[key] = go;
            }
            return go;
        }

        internal static Object LoadResource(string path)
        {
            if (path == null) return null;
            Object asset;
            if (loaded.TryGetValue(path, out asset) && asset != null) return asset;
            Func<Object> make;
            if (resources.TryGetValue(path, out make))
            {
                buildingPrefab++;
                try { asset = make(); }
                finally { buildingPrefab--; }
            }
            else asset = TextAsset.FromFile(path);
            if (asset != null) loaded[path] = asset;
            return asset;
        }

        internal static IEnumerable<string> ResourcePaths(string folder)
        {
            string prefix = folder.TrimEnd('/') + "/";
            foreach (string path in resources.Keys) if (path.StartsWith(prefix)) yield return path;
        }

        // ---- the frame loop ----

        public static void Start()
        {
            if (scenes.Count == 0) throw new InvalidOperationException("no scene registered");
            LoadNow(scenes[0].name);
        }

        public static void LoadNow(string scene)
        {
            pendingScene = scene;
            FinishLoads();
        }

        public static void Frame()
        {
            Time.frameCount++;
            // Every frame lasts exactly frameLength (1/60 s by default), however long it really
            // took, unlike Unity, which measures real time and caps deltaTime at
            // Time.maximumDeltaTime. With timeScale 0.5, for example, each frame adds 1/120 s to
            // Time.time.
            Time.unscaledDeltaTime = frameLength;
            Time.unscaledTime += frameLength;
            Time.deltaTime = frameLength * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            float frameDelta = Time.deltaTime;
            while (Time.timeScale > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                physicsStep?.Invoke();
                Resume(Phase.Fixed);
                RunStarts();
            }
            Time.deltaTime = frameDelta;
            // No LateUpdate message is sent in this loop, unlike Unity, which calls LateUpdate on
            // enabled scripts after Update and after the coroutines resumed at that point.
            CallAll("Update");
            Resume(Phase.Update);
            RunInvokes();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) if (!c.destroyed) c.Tick();
            Resume(Phase.EndOfFrame);
            ProcessDestroys();
            FinishLoads();
            Input.EndFrame();
        }

        /// <summary>Runs frames until the unscaled time has advanced by the given seconds, the
        /// condition holds or the application quits.</summary>
        public static void Run(float seconds, Func<bool> until = null)
        {
            float end = Time.unscaledTime + seconds - frameLength / 2;
            while (Time.unscaledTime < end && !quitRequested && (until == null || !until())) Frame();
        }

        /// <summary>Destroys every object and clears time, input and the stand-in's state (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Kill(go);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            loaded.Clear();
            prefabs.Clear();
            pendingScene = null;
            pendingOperation = null;
            activeScene = null;
            quitRequested = false;
            platform = RuntimePlatform.WindowsPlayer;
            logged.Clear();
            errors.Clear();
            Time.Reset();
            Input.Reset();
            Advertisements.Advertisement.Reset();
            Analytics.Analytics.events.Clear();
        }

        /// <summary>The main camera's view: an x/z rectangle around the camera.</summary>
        internal static bool InView(Vector3 p)
        {
            if (viewCamera == null) return true;
            Vector3 c = viewCamera.position;
            return Math.Abs(p.x - c.x) <= viewHalfSize.x && Math.Abs(p.z - c.z) <= viewHalfSize.y;
        }

        // ---- objects and the lifecycle ----

        internal static void Register(GameObject go)
        {
            go.order = ++nextOrder;
            if (!go.template) objects.Add(go);
        }

        public static IEnumerable<GameObject> Live()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        static bool Deferred(GameObject go) { return go.template || buildingScene > 0; }

        internal static void Added(Component c)
        {
            GameObject go = c.gameObject;
            if (Deferred(go) || !go.activeInHierarchy) return;
            if (c is MonoBehaviour mb) Wake(mb);
            else c.OnHostEnable();
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (Deferred(go) || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Wake(mb);
                else if (!c.destroyed) c.OnHostEnable();
            }
            foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            if (go.template) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Disable(mb);
                else c.OnHostDisable();
            }
            StopCoroutines(c => c.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void Enable(MonoBehaviour mb) { if (buildingScene == 0) Wake(mb); }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        static void RunStarts()
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.started && !mb.destroyed && mb.enabled && go.activeInHierarchy)
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
        }

        static void CallAll(string message)
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && !mb.destroyed && mb.enabled && go.activeInHierarchy)
                        Call(mb, message);
        }

        // ---- messages by reflection ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name), out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the named message on one script, as Unity does: the most-derived method of
        /// that name, private or inherited; an exception is logged and the frame goes on.</summary>
        public static bool Call(MonoBehaviour target, string message, object argument = null)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument });
                if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator)) StartCoroutine(target, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Fail(e.InnerException);
            }
            return true;
        }

        /// <summary>Unity's SendMessage: to every script of an active object.</summary>
        public static void SendMessage(GameObject go, string message, object argument = null)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, message, argument);
        }

        internal static void Fail(Exception e)
        {
            errors.Add(e);
            Log("Exception: " + e);
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy || owner.gameObject.template)
            {
                Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, root = routine, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Fail(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) c.until = Time.time + ws.seconds;
                else if (y is WaitForSecondsRealtime wr) c.until = Time.unscaledTime + wr.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.wait;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (w is WaitForSeconds) return Time.time >= c.until - 1e-5f;
            if (w is WaitForSecondsRealtime) return Time.unscaledTime >= c.until - 1e-5f;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.done;
            if (Time.frameCount <= c.waitFrame) return false;
            if (w is WaitWhile ww) return !ww.predicate();
            return true;
        }

        static void Resume(Phase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) continue;
                bool ready;
                try { ready = Ready(c, phase); }
                catch (Exception e)
                {
                    Fail(e);
                    Finish(c);
                    continue;
                }
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            StopCoroutines(c => c.owner == owner && which(c));
        }

        static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (which(c)) Finish(c);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add((target, method, Time.time + delay));
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                if (Time.time < call.time - 1e-5f) continue;
                invokes.Remove(call);
                if (!call.target.destroyed) Call(call.target, call.method);
            }
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj == null || obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    if (go.activeInHierarchy) Deactivate(go);
                    if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                    // A destroyed object's scripts get OnDisable through Deactivate but never
                    // OnDestroy in this stub, unlike Unity, which also sends OnDestroy to the
                    // scripts of a destroyed object.
                    Kill(go);
                }
                else if (obj is Component c)
                {
                    if (c is MonoBehaviour mb)
                    {
                        // A script destroyed on its own gets OnDisable here but no OnDestroy,
                        // unlike Unity, which sends OnDestroy as well.
                        Disable(mb);
                        StopCoroutines(mb, x => true);
                    }
                    else c.OnHostDisable();
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                else obj.destroyed = true;
            }
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
        }

        // ---- scenes ----

        internal static void RequestLoad(string scene, AsyncOperation operation)
        {
            if (scenes.FindIndex(s => s.name == scene) < 0)
            {
                Log("Scene '" + scene + "' is not registered; the load is ignored");
                return;
            }
            if (operation == null) pendingScene = scene;
            else pendingOperation = operation;
        }

        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].name : "#" + index; }

        static void FinishLoads()
        {
            AsyncOperation op = pendingOperation;
            if (op != null && pendingScene == null)
            {
                if (op.progress < 0.9f) op.progress = 0.9f;
                else if (op.allowSceneActivation)
                {
                    pendingOperation = null;
                    pendingScene = op.scene;
                }
            }
            if (pendingScene == null) return;
            string scene = pendingScene;
            pendingScene = null;
            Log("Loading scene " + scene);
            GameObject[] survivors = objects.FindAll(go => go.keptOnLoad && go.transform.parentTransform == null).ToArray();
            foreach (GameObject go in objects.ToArray())
                if (!go.transform.root.gameObject.keptOnLoad && !go.destroyed) Kill(go);
            destroyQueue.RemoveAll(o => o.destroyed);
            invokes.RemoveAll(i => i.target.destroyed);
            activeScene = scene;
            int first = nextOrder;
            buildingScene++;
            try { scenes.Find(s => s.name == scene).build(); }
            finally { buildingScene--; }
            foreach (GameObject go in objects.ToArray())
                if (go.order > first && go.transform.parentTransform == null && go.activeSelf) Activate(go);
            ProcessDestroys();
            if (op != null && op.scene == scene)
            {
                op.progress = 1f;
                op.isDone = true;
            }
            foreach (GameObject go in survivors)
                foreach (GameObject each in go.transform.Walk(false))
                    foreach (Component c in each.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, "OnLevelWasLoaded");
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = Shell(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (root.activeSelf) Activate(root);
            return (Object)map[original];
        }

        static GameObject Shell(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component made;
                if (c is Transform)
                {
                    made = c is RectTransform ? copy.AddComponent<RectTransform>() : copy.transform;
                }
                else
                {
                    made = (Component)Activator.CreateInstance(c.GetType(), true);
                    made.gameObject = copy;
                    copy.components.Add(made);
                }
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Shell(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static bool Engine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (!Engine(t) && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (Engine(t)) return !typeof(Delegate).IsAssignableFrom(t);
            return !t.IsInterface && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is MemberInfo) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value is IDictionary dict)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map);
                return copy;
            }
            if (t.IsValueType && Engine(t)) return value;
            object made = RuntimeHelpers.GetUninitializedObject(t);
            if (t.IsClass && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                made = Activator.CreateInstance(t, true);
            CopyFields(value, made, map);
            return made;
        }
    }
}
