// Part of the Unity engine stand-in (the Unity engine is not part of this project): the player loop
// (Unity's message order, the cameras' rendering messages, coroutines, destruction at the end of the
// frame, scene loading) and the host's driver, outside Unity's API: register scenes and prefabs, load a
// scene, step frames, run for a time, tap an object, press a key, pause, resume, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        static readonly List<GameObject> s_all = new List<GameObject>();
        internal static readonly List<Transform> Roots = new List<Transform>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static int s_defer, s_buildingAsset, s_pendingScene = -1;
        static AsyncOperation s_pendingLoad;

        /// <summary>Game time of one frame.</summary>
        public static float FrameTime = 1f / 30f;
        public static bool HasQuit { get; private set; }
        public static bool IsPaused { get; private set; }
        internal static bool QuitRequested;
        internal static bool BuildingAsset { get { return s_buildingAsset > 0; } }

        #region Host driver
        /// <summary>Registers the build of a scene: it creates the scene's objects when the scene loads.</summary>
        public static void RegisterScene(int index, Action build) { s_scenes[index] = build; }

        /// <summary>Builds a prefab (an asset: never live) and registers it under its Resources path.</summary>
        public static GameObject Prefab(string path, Action<GameObject> build)
        {
            s_buildingAsset++;
            try
            {
                GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build(go);
                foreach (Component c in go.GetComponentsInChildren<Component>(true)) Cloner.FillDefaults(c, 0);
                s_assets[path] = go;
                return go;
            }
            finally { s_buildingAsset--; }
        }

        /// <summary>Registers any asset (a ScriptableObject, a TextAsset, a sprite) under a Resources path.</summary>
        public static T Asset<T>(string path, T asset) where T : Object { Cloner.FillDefaults(asset, 0); s_assets[path] = asset; return asset; }

        /// <summary>Loads a registered scene now: every object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene(int index)
        {
            foreach (Transform r in Roots.ToArray())
            {
                GameObject g = r.gameObject;
                if (!g._isAsset && !g._dontDestroyOnLoad && !g._destroyed) DestroyNow(g);
            }
            Action build;
            if (!s_scenes.TryGetValue(index, out build)) { Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
            using (DeferActivation(true))
            {
                build();
                foreach (GameObject g in LiveGameObjects())
                    foreach (Component c in g._components) if (!(c is MonoBehaviour mb) || !mb._awoken) Cloner.FillDefaults(c, 0);
            }
        }

        public static void Step(int frames = 1) { for (int i = 0; i < frames && !HasQuit; i++) Frame(); }
        public static void Run(float seconds) { Step(Mathf.Max(1, (int)Math.Ceiling(seconds / FrameTime - 0.0001))); }

        /// <summary>A tap on an object: pointer down, up and click go to the nearest handlers in it or its parents.</summary>
        public static bool Tap(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Vector3 p = go.transform.position;
            Input.mousePosition = p;
            Input._mouseHeld = true;
            PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = p, pressPosition = p };
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.isActiveAndEnabled && !g.blocksRaycasts) return false;
            bool handled = Execute<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            handled |= Execute<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            handled |= Execute<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            // OnMouse messages go out only when no pointer handler took the tap, and with no
            // Collider or ray test; Unity sends them to the Collider under the mouse ray, whether
            // or not a UI element also handled the pointer.
            if (!handled)
                foreach (string m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
                    SendMessage(go, m, null, SendMessageOptions.DontRequireReceiver, false);
            return true;
        }
        public static bool Tap(string path) { return Tap(Find(path)); }

        /// <summary>A key press: down in the next frame, up in the frame after.</summary>
        public static void Key(KeyCode key) { Input._keyDown = key; }

        /// <summary>
        /// IsPaused only records the state and Step keeps running frames while it is set, unlike a
        /// Unity player on a device, which runs no frames until it resumes.
        /// </summary>
        public static void Pause() { IsPaused = true; Broadcast("OnApplicationPause", true, false); }
        public static void Resume() { IsPaused = false; Broadcast("OnApplicationPause", false, false); }

        public static void Quit()
        {
            if (HasQuit) return;
            Broadcast("OnApplicationQuit", null, false);
            foreach (Transform r in Roots.ToArray()) if (!r.gameObject._isAsset && !r._destroyed) DestroyNow(r.gameObject);
            HasQuit = true;
        }

        /// <summary>Back to a new player: every object, asset, scene, coroutine and the clock are dropped.</summary>
        public static void Reset()
        {
            foreach (Transform r in Roots.ToArray()) if (!r._destroyed) DestroyNow(r.gameObject);
            s_all.Clear(); Roots.Clear(); s_behaviours.Clear(); s_startQueue.Clear(); s_coroutines.Clear();
            s_destroyQueue.Clear(); s_scenes.Clear(); s_assets.Clear();
            s_pendingLoad = null; s_pendingScene = -1; s_defer = 0; s_buildingAsset = 0; s_webRequests.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = Time.fixedTime = 0f;
            Time.frameCount = 0; Time.timeScale = 1f;
            Input._keyDown = Input._keyUp = KeyCode.None; Input._mouseHeld = false;
            HasQuit = false; IsPaused = false; QuitRequested = false;
        }

        /// <summary>An active object by path from a root ("Canvas/Lobby/Tile"), or by name anywhere.</summary>
        public static GameObject Find(string path)
        {
            string p = path.TrimStart('/');
            int slash = p.IndexOf('/');
            string first = slash < 0 ? p : p.Substring(0, slash);
            foreach (GameObject go in LiveGameObjects())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (slash < 0) return go;
                Transform t = go.transform.Find(p.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static IEnumerable<GameObject> RootObjects { get { return Roots.Where(r => !r._destroyed && !r.gameObject._isAsset).Select(r => r.gameObject).ToList(); } }
        #endregion

        #region Object registry
        internal static void Register(GameObject go) { s_all.Add(go); Roots.Add(go.transform); }
        internal static void AddRoot(GameObject go) { if (!Roots.Contains(go.transform)) Roots.Add(go.transform); }
        internal static void RemoveRoot(GameObject go) { Roots.Remove(go.transform); }
        internal static IEnumerable<GameObject> LiveGameObjects() { return s_all.Where(g => !g._isAsset && !g._destroyed).ToList(); }
        internal static Object FindAsset(string path) { Object o; return s_assets.TryGetValue(path, out o) && !Object.IsNull(o) ? o : null; }

        internal static IEnumerable<Object> FindLiveObjects(Type type)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        sealed class Deferral : IDisposable
        {
            readonly bool _refreshAll;
            public Deferral(bool refreshAll) { _refreshAll = refreshAll; s_defer++; }
            public void Dispose()
            {
                if (--s_defer == 0 && _refreshAll)
                    foreach (GameObject g in RootObjects) Refresh(g);
            }
        }
        /// <summary>While open, new objects are not woken; used for scene loads and clones.</summary>
        internal static IDisposable DeferActivation(bool refreshAllAtEnd) { return new Deferral(refreshAllAtEnd); }
        #endregion

        #region Life cycle
        /// <summary>Brings the scripts under an object in line with its active and enabled state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (s_defer > 0 || go._isAsset || go._destroyed) return;
            List<GameObject> tree = new List<GameObject>();
            Subtree(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb._destroyed) continue;
                    if (g.activeInHierarchy)
                    {
                        if (!mb._awoken)
                        {
                            mb._awoken = true;
                            s_behaviours.Add(mb);
                            Call(mb, "Awake");
                            if (mb._destroyed || !g.activeInHierarchy) continue;
                        }
                        if (mb.enabled && !mb._onEnableCalled)
                        {
                            mb._onEnableCalled = true;
                            if (!mb._started && !mb._startQueued) { mb._startQueued = true; s_startQueue.Add(mb); }
                            Call(mb, "OnEnable");
                        }
                        else if (!mb.enabled && mb._onEnableCalled)
                        {
                            mb._onEnableCalled = false;
                            Call(mb, "OnDisable");
                        }
                    }
                    else if (mb._onEnableCalled)
                    {
                        mb._onEnableCalled = false;
                        Call(mb, "OnDisable");
                        StopCoroutines(mb, co => true);
                    }
                }
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.transform._children.ToArray()) Subtree(c.gameObject, into);
        }

        static void Frame()
        {
            FinishWebRequests();
            if (s_pendingLoad != null)
            {
                AsyncOperation op = s_pendingLoad;
                s_pendingLoad = null;
                LoadScene(s_pendingScene);
                op.progress = 1f;
                op.isDone = true;
            }
            float dt = FrameTime;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = Mathf.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour mb in s_startQueue.ToArray())
            {
                if (mb._destroyed) { s_startQueue.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled) continue;
                s_startQueue.Remove(mb);
                mb._started = true;
                object r = Call(mb, "Start");
                if (r is IEnumerator routine) mb.StartCoroutine(routine);
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate", null, true);
                Rigidbody2D.SimulateAll();
            }
            Broadcast("Update", null, true);
            RunCoroutines(false);
            Broadcast("LateUpdate", null, true);
            Render();
            RunCoroutines(true);

            // Queued destructions whose time has come run only here, after rendering and the
            // end-of-frame coroutines, so an object queued during Update still gets this frame's
            // LateUpdate and render messages; Unity destroys after the current Update loop and
            // before rendering.
            foreach (KeyValuePair<Object, float> d in s_destroyQueue.ToArray())
                if (d.Value <= Time.time) { s_destroyQueue.Remove(d); DestroyNow(d.Key); }
            s_behaviours.RemoveAll(b => b._destroyed);

            KeyCode wasDown = Input._keyDown;
            Input._keyDown = KeyCode.None;
            Input._keyUp = wasDown;
            Input._mouseHeld = false;
            if (QuitRequested) Quit();
        }

        /// <summary>
        /// Unity's rendering of the frame, without pixels: each enabled camera, by depth, sends its
        /// scripts OnPreCull and OnPreRender, every script OnRenderObject, its scripts OnPostRender,
        /// then hands its picture through its scripts' OnRenderImage in component order (each one's
        /// destination is the next one's source; the last draws into the camera's target texture, null:
        /// the screen). Then every script's OnGUI.
        /// </summary>
        static void Render()
        {
            MonoBehaviour[] renderObject = Receivers("OnRenderObject");
            foreach (Camera camera in FindLiveObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToList())
            {
                if (camera._destroyed || !camera.isActiveAndEnabled) continue;
                MonoBehaviour[] own = camera.gameObject._components.OfType<MonoBehaviour>().Where(m => m._awoken).ToArray();
                foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnRenderObject", "OnPostRender" })
                    foreach (MonoBehaviour mb in message == "OnRenderObject" ? renderObject : own)
                        if (!mb._destroyed && mb.isActiveAndEnabled) Call(mb, message);
                RenderImage(camera, own);
            }
            // Each script's OnGUI runs once per frame here; Unity calls OnGUI at least twice a
            // frame, for a Layout and a Repaint event, and once more for each input event.
            foreach (MonoBehaviour mb in Receivers("OnGUI"))
                if (!mb._destroyed && mb._started && mb.isActiveAndEnabled) Call(mb, "OnGUI");
        }

        static MonoBehaviour[] Receivers(string message)
        {
            return s_behaviours.Where(mb => Method(mb.GetType(), message, false) != null).ToArray();
        }

        static void RenderImage(Camera camera, MonoBehaviour[] scripts)
        {
            List<KeyValuePair<MonoBehaviour, MethodInfo>> effects = new List<KeyValuePair<MonoBehaviour, MethodInfo>>();
            foreach (MonoBehaviour mb in scripts.Where(m => !m._destroyed && m.isActiveAndEnabled))
                for (Type t = mb.GetType(); t != null; t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                    if (m != null) { effects.Add(new KeyValuePair<MonoBehaviour, MethodInfo>(mb, m)); break; }
                }
            if (effects.Count == 0) return;
            int width = camera.pixelWidth, height = camera.pixelHeight;
            RenderTexture target = camera.targetTexture;
            // The first effect's source is a fresh temporary texture with nothing drawn into it,
            // while in Unity it holds the picture the camera has just rendered.
            RenderTexture source = RenderTexture.GetTemporary(width, height, 24);
            for (int i = 0; i < effects.Count; i++)
            {
                RenderTexture destination = i == effects.Count - 1 ? target : RenderTexture.GetTemporary(width, height, 24);
                try { effects[i].Value.Invoke(effects[i].Key, new object[] { source, destination }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                RenderTexture.ReleaseTemporary(source);
                source = destination;
            }
        }

        static readonly List<Networking.UnityWebRequest> s_webRequests = new List<Networking.UnityWebRequest>();
        internal static void AddWebRequest(Networking.UnityWebRequest request) { s_webRequests.Add(request); }

        /// <summary>
        /// Hands ended web requests to the game. While one is on its way, the frame waits for it up
        /// to the frame's length in real time, as a device's frame would pass.
        /// </summary>
        static void FinishWebRequests()
        {
            if (s_webRequests.Count == 0) return;
            System.Threading.Tasks.Task.WaitAny(s_webRequests.Select(r => (System.Threading.Tasks.Task)r._send).ToArray(), (int)(FrameTime * 1000f));
            foreach (Networking.UnityWebRequest r in s_webRequests.ToArray())
                if (r._send.IsCompleted) { s_webRequests.Remove(r); Guard(r.Finish); }
        }

        static void Broadcast(string message, object arg, bool startedOnly)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb._destroyed && (!startedOnly || mb._started) && mb.isActiveAndEnabled) Call(mb, message, arg);
        }

        internal static void QueueDestroy(Object obj, float t) { s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Subtree(go, tree);
                List<MonoBehaviour> scripts = tree.SelectMany(g => g._components).OfType<MonoBehaviour>().Where(m => !m._destroyed).ToList();
                foreach (MonoBehaviour mb in scripts)
                    if (mb._onEnableCalled) { mb._onEnableCalled = false; Call(mb, "OnDisable"); }
                foreach (MonoBehaviour mb in scripts)
                    if (mb._awoken) Call(mb, "OnDestroy");
                Transform t = go.transform;
                if (t._parent != null) t._parent._children.Remove(t); else Roots.Remove(t);
                foreach (GameObject g in tree)
                {
                    g._destroyed = true;
                    foreach (Component c in g._components) c._destroyed = true;
                    s_all.Remove(g);
                }
                foreach (MonoBehaviour mb in scripts) StopCoroutines(mb, c => true);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb._onEnableCalled) { mb._onEnableCalled = false; Call(mb, "OnDisable"); }
                    if (mb._awoken) Call(mb, "OnDestroy");
                    StopCoroutines(mb, c => true);
                }
                comp._gameObject?._components.Remove(comp);
                comp._destroyed = true;
            }
            else obj._destroyed = true;
        }

        /// <summary>
        /// The load always happens at the start of the next frame, its progress going straight to 1
        /// there; in Unity an asynchronous load takes as many frames as loading needs, with
        /// progress rising in between.
        /// </summary>
        internal static AsyncOperation LoadSceneAsync(int index)
        {
            s_pendingLoad = new AsyncOperation();
            s_pendingScene = index;
            return s_pendingLoad;
        }
        #endregion

        #region Messages and coroutines
        static MethodInfo Method(Type type, string name, bool withArg)
        {
            string key = type.FullName + "." + name + (withArg ? "/1" : "/0");
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (m.GetParameters().Length == 0 || (withArg && m.GetParameters().Length == 1)))
                    {
                        if (found == null || m.GetParameters().Length == (withArg ? 1 : 0)) found = m;
                    }
            s_methods[key] = found;
            return found;
        }

        static object Call(object target, string name, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), name, arg != null);
            if (m == null) return null;
            return Invoke(target, m, arg);
        }

        static object Invoke(object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void SendMessage(object target, string name, object arg) { Call(target, name, arg); }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
        {
            List<GameObject> targets = new List<GameObject>();
            if (broadcast) Subtree(go, targets); else targets.Add(go);
            bool received = false;
            foreach (GameObject g in targets)
                foreach (MonoBehaviour mb in g._components.OfType<MonoBehaviour>().ToArray())
                {
                    MethodInfo m = Method(mb.GetType(), name, true);
                    if (m == null || mb._destroyed) continue;
                    received = true;
                    Invoke(mb, m, value);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Method(mb.GetType(), name, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            return Invoke(mb, m, value) as IEnumerator;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            c._lastFrame = Time.frameCount;
            s_coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
                if (c._owner == (object)owner && which(c)) c._done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c._done) continue;
                if (c._owner._destroyed || !c._owner.gameObject.activeInHierarchy) { c._done = true; continue; }
                if (!endOfFrame && c._lastFrame == Time.frameCount) continue;
                if (!c.Ready(endOfFrame)) continue;
                c._lastFrame = Time.frameCount;
                c.Step();
            }
            s_coroutines.RemoveAll(c => c._done);
        }

        /// <summary>Sends an event to every handler on the nearest object, in it or its parents, that has one.</summary>
        static bool Execute<T>(GameObject go, Action<T> send) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                List<T> handlers = t.gameObject._components.Where(c => !c._destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).OfType<T>().ToList();
                if (handlers.Count == 0) continue;
                foreach (T h in handlers) Guard(() => send(h));
                return true;
            }
            return false;
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
        #endregion
    }
}
