// Stand-in for Unity's engine: the player loop that Unity runs, one frame per step of 0.02 s.
// The host calls Step/Run; Awake, Start, FixedUpdate, Update, coroutines, Invoke and Destroy follow Unity's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>
        /// One Step stands for both a rendered frame and a physics step of this length. In Unity a
        /// frame's length varies, and 0.02 s is only the default fixed timestep.
        /// </summary>
        public const float StepSeconds = 0.02f;

        internal class Invocation
        {
            public readonly string Method;
            public float Due;
            public readonly float Rate;

            public Invocation(string method, float due, float rate)
            {
                Method = method;
                Due = due;
                Rate = rate;
            }
        }

        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static string pendingScene;
        static AsyncOperation pendingLoad;

        /// <summary>Every exception a callback threw, as Unity's console would list them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Makes a template that lives in no scene, as a prefab asset does.</summary>
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, false) { isPrefab = true };
        }

        /// <summary>Ends every object and clears the clock, input and loaded scene, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in live.ToList()) if (InScene(go)) DestroyNow(go);
            live.Clear();
            doomed.Clear();
            Errors.Clear();
            pendingScene = null;
            building = false;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Physics2D.Reset();
            PlayerPrefs.Reload();
            SceneManager.Reset();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / StepSeconds);
            for (int i = 0; i < frames; i++) Step();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return live.Where(g => !g.destroyed && !g.transform.root.gameObject.isPrefab).ToList();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        public static void Step()
        {
            Time.Advance(StepSeconds);
            Input.BeginFrame();
            RunStarts();
            if (Time.timeScale > 0f)
            {
                // FixedUpdate and the 2D physics step run exactly once per frame here, unless
                // timeScale is 0. Unity runs them zero or more times per frame to keep pace with
                // elapsed game time, so at a timeScale of 0.5 Unity would run them about every
                // other frame, whereas here they run every frame with a halved deltaTime.
                foreach (MonoBehaviour b in Behaviours()) if (Ready(b)) Send(b, "FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }
            RunStarts();
            foreach (MonoBehaviour b in Behaviours()) if (Ready(b)) Send(b, "Update");
            RunInvocations();
            foreach (MonoBehaviour b in Behaviours())
                foreach (Coroutine c in b.coroutines.ToList()) if (!b.destroyed) c.Tick();
            foreach (MonoBehaviour b in Behaviours()) if (Ready(b)) Send(b, "LateUpdate");
            EndFrame();
        }

        static bool Ready(MonoBehaviour b) { return !b.destroyed && b.started && b.isActiveAndEnabled; }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !b.awoken || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
        }

        static void RunInvocations()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (Invocation i in b.invocations.ToList())
                {
                    if (b.destroyed || i.Due > Time.time + 1e-4f || !b.invocations.Contains(i)) continue;
                    if (i.Rate > 0f && !float.IsInfinity(i.Rate)) i.Due += i.Rate;
                    else b.invocations.Remove(i);
                    MethodInfo m = FindMethod(b.GetType(), i.Method);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + i.Method + " couldn't be called.");
                    else Call(b, m, null);
                }
            }
        }

        static void EndFrame()
        {
            DestroyDue();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                AsyncOperation operation = pendingLoad;
                pendingScene = null;
                pendingLoad = null;
                LoadNow(scene);
                if (operation != null)
                {
                    // Progress jumps straight to 1 and isDone is set at the end of the frame that
                    // requested the load. In Unity an asynchronous load spans several frames, with
                    // progress rising gradually.
                    operation.progress = 1f;
                    operation.isDone = true;
                }
            }
        }

        static void DestroyDue()
        {
            foreach (var d in doomed.ToList())
            {
                if (d.due > Time.time + 1e-4f) continue;
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            doomed.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Transform t) obj = t.gameObject;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
                go.transform.SetParentSilently(null);
                go.transform.destroyed = true;
                go.destroyed = true;
                live.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.awoken && b.isActiveAndEnabled) Send(b, "OnDisable");
                    if (b.awoken) Send(b, "OnDestroy");
                    b.coroutines.Clear();
                    b.invocations.Clear();
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static void Adopt(GameObject go)
        {
            foreach (GameObject g in Tree(go)) live.Add(g);
            if (!building && !go.transform.root.gameObject.isPrefab) Awaken(go);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        static bool InScene(GameObject go)
        {
            return !go.destroyed && live.Contains(go) && !go.transform.root.gameObject.isPrefab;
        }

        /// <summary>Awake and OnEnable for every component of an active tree that hasn't had them yet.</summary>
        static void Awaken(GameObject go)
        {
            foreach (GameObject g in Tree(go))
            {
                if (!g.activeInHierarchy || g.destroyed) continue;
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Wake(b);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.enabledField && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!building && c is MonoBehaviour b && InScene(c.gameObject) && c.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            if (building || !InScene(go) || wasActive == go.activeInHierarchy) return;
            foreach (GameObject g in Tree(go))
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (go.activeInHierarchy)
                    {
                        if (!g.activeInHierarchy) continue;
                        if (!b.awoken) Wake(b);
                        else if (b.enabledField) Send(b, "OnEnable");
                    }
                    else if (b.awoken)
                    {
                        // Unity stops a behaviour's coroutines when its object is deactivated.
                        b.coroutines.Clear();
                        if (b.enabledField) Send(b, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || building || !InScene(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { if (b.enabledField) Wake(b); return; }
            Send(b, b.enabledField ? "OnEnable" : "OnDisable");
        }

        internal static void BeginBuild() { building = true; }

        internal static void EndBuild()
        {
            building = false;
            foreach (GameObject go in live.ToList())
                if (InScene(go) && go.transform.parent == null) Awaken(go);
            // What the scene's Awakes destroyed is gone before its first frame, as in Unity.
            DestroyDue();
        }

        internal static void RequestScene(string scene, AsyncOperation operation = null)
        {
            pendingScene = scene;
            pendingLoad = operation;
            // The first scene loads at once; later loads finish at the end of the frame, as in Unity.
            if (SceneManager.GetActiveScene().name == null) EndFrame();
        }

        static void LoadNow(string scene)
        {
            foreach (GameObject go in live.ToList())
                if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad && !go.isPrefab) DestroyNow(go);
            doomed.RemoveAll(d => d.obj.destroyed);
            SceneManager.Build(scene);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Sends a message as Unity does: to the method of that name, if the script has one.</summary>
        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null) return;
            object result = Call(b, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            if (result is System.Collections.IEnumerator routine && !b.destroyed) b.StartCoroutine(routine);
        }

        static object Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Prints an exception as Unity's console does, and the frame goes on.</summary>
        public static void LogException(Exception e)
        {
            Errors.Add(e);
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
