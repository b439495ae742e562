// Stand-in for the engine's player loop. Host holds the scene and runs it the way the engine does:
// Awake and OnEnable once the scene is loaded (and on SetActive), Start before the first Update,
// Update each frame, then the coroutines, in simulated time. In edit mode only the components
// marked [ExecuteInEditMode] get these calls. Host's members are the host program's, not the scripts'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done, failed;
    }

    public static class Host
    {
        /// <summary>Simulated length of one frame, in seconds.</summary>
        public static float frameTime = 1f / 30f;

        /// <summary>Raised at the end of every frame (tweens advance here).</summary>
        public static event Action FrameEnd = () => { };

        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool loaded;

        public static IEnumerable<GameObject> Objects { get { return scene.ToArray(); } }

        /// <summary>Empties the scene and the clock, ready to build a new one.</summary>
        public static void Reset()
        {
            foreach (GameObject go in scene) go.inScene = false;
            scene.Clear();
            coroutines.Clear();
            loaded = false;
            Application.isPlaying = false;
            Time.time = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
        }

        /// <summary>Takes an object and its children out of the scene: a prefab that is only copied.</summary>
        public static T Prefab<T>(T root) where T : Object
        {
            GameObject go = root is GameObject g ? g : ((Component)(Object)root).gameObject;
            foreach (GameObject o in Tree(go)) { o.inScene = false; scene.Remove(o); }
            return root;
        }

        /// <summary>Loads the wired scene: Awake and OnEnable for every active object. play false is edit mode.</summary>
        public static void Load(bool play = true)
        {
            Application.isPlaying = play;
            loaded = true;
            foreach (GameObject go in scene.ToArray())
            {
                if (go.transform.parent == null && go.active) Activate(go);
            }
        }

        /// <summary>Runs frames until the given simulated seconds have passed.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += frameTime) Frame();
        }

        public static void Frame()
        {
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            Component[] live = Live().ToArray();
            foreach (Component c in live)
            {
                if (!c.started && Runs(c)) { c.started = true; Send(c, "Start"); }
            }
            foreach (Component c in live)
            {
                if (c.started && Runs(c)) Send(c, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done) Step(c);
            }
            FrameEnd();
        }

        static IEnumerable<Component> Live()
        {
            return scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(c => c.awoken);
        }

        static bool Runs(Component c)
        {
            return c.gameObject.inScene && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        static bool Receives(Component c)
        {
            // In edit mode, a component marked [ExecuteInEditMode] gets Update on every Frame
            // here, whereas Unity calls it only when something in the scene changes.
            return Application.isPlaying || c.GetType().IsDefined(typeof(ExecuteInEditMode), true);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject o in Tree(child.gameObject)) yield return o;
            }
        }

        internal static void Register(GameObject go)
        {
            go.inScene = true;
            scene.Add(go);
        }

        internal static void Added(Component c)
        {
            if (loaded && c.gameObject.inScene && c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (!(c is Behaviour b) || b.enabled) Send(c, "OnEnable");
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active) Activate(child.gameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && (!(c is Behaviour b) || b.enabled)) Send(c, "OnDisable");
                StopCoroutines(r => r.owner == c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active) Deactivate(child.gameObject);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value) return;
            bool was = go.activeInHierarchy;
            go.active = value;
            if (!loaded || !go.inScene || was == go.activeInHierarchy) return;
            if (value) Activate(go); else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!loaded || !b.awoken || !b.gameObject.inScene || !b.gameObject.activeInHierarchy) return;
            Send(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                if (loaded && go.inScene && go.activeInHierarchy) Deactivate(go);
                foreach (GameObject o in Tree(go))
                {
                    foreach (Component c in o.components) if (c.awoken) Send(c, "OnDestroy");
                    o.inScene = false;
                    scene.Remove(o);
                }
                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                // A destroyed component gets OnDisable but no OnDestroy here, whereas Unity also
                // sends OnDestroy to a destroyed MonoBehaviour.
                if (loaded && c.awoken && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                StopCoroutines(r => r.owner == c);
                c.gameObject.components.Remove(c);
            }
        }

        /// <summary>Copies an object with its components and children, as Instantiate does.</summary>
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject root = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(root, map);
            foreach (Object o in map.Values.ToArray())
            {
                if (o is Component c && !(c is Transform)) Remap(c, map);
            }
            if (loaded && copy.active) Activate(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, whereas Unity's Instantiate adds "(Clone)" to the
            // name of the copied root.
            var go = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies each field as it is, so class-typed fields that are not
                // engine objects, arrays or generic lists stay shared with the original, whereas
                // Unity's Instantiate gives the copy its own serialized data.
                var copy = (Component)c.ShallowCopy();
                copy.awoken = copy.started = false;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            Func<object, object> mapped = v => v is Object o && map.TryGetValue(o, out Object m) ? m : v;
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Array array)
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++) copy.SetValue(mapped(copy.GetValue(i)), i);
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list) copy.Add(mapped(item));
                        f.SetValue(c, copy);
                    }
                    else
                    {
                        f.SetValue(c, mapped(value));
                    }
                }
            }
        }

        /// <summary>Calls the named method (any access, no or one argument) if the component has it.</summary>
        internal static void Send(Component c, string methodName, object value = null)
        {
            if (!Receives(c)) return;
            MethodInfo method = Find(c.GetType(), methodName);
            if (method == null) return;
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
                object result = method.Invoke(c, args);
                // Any message method that returns an enumerator, Update included, is started as a
                // coroutine here, whereas Unity allows this for Start but reports an error for a
                // coroutine Update.
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo Find(Type type, string methodName)
        {
            string key = type.FullName + "." + methodName;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
            }
            methods[key] = found;
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        /// <summary>Resumes a coroutine once what it waits for is over; a failed inner coroutine stops it too.</summary>
        static void Step(Coroutine c)
        {
            switch (c.waitingFor)
            {
                case WaitForSeconds _:
                    if (Time.time + 0.0001f < c.resumeAt) return;
                    break;
                case Coroutine inner:
                    if (inner.failed) { Stop(c, true); return; }
                    if (!inner.done) return;
                    break;
                case WWW www:
                    www.Wait();
                    break;
                default:
                    if (Time.frameCount < c.resumeFrame) return;
                    break;
            }
            try
            {
                if (!c.routine.MoveNext()) { Stop(c, false); return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop(c, true);
                return;
            }
            object yielded = c.routine.Current;
            if (yielded is IEnumerator nested) yielded = c.owner.StartCoroutine(nested);
            c.waitingFor = yielded;
            c.resumeFrame = Time.frameCount + 1;
            if (yielded is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
        }

        static void Stop(Coroutine c, bool failed)
        {
            c.done = true;
            c.failed = failed;
            coroutines.Remove(c);
        }
    }
}
