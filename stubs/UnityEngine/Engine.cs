// The stand-in engine's loop (what the Unity player does each frame): Awake/OnEnable at AddComponent or activation,
// Start before a behaviour's first Update, Update, coroutines, LateUpdate, end-of-frame coroutines, then the objects
// destroyed this frame and a pending scene load. Messages are found by name and called with reflection, whatever
// their access. One public call runs one frame: Engine.Frame(); Engine.Reset() empties the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
        internal bool endOfFrame;
    }

    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static Action physicsStep;

        /// <summary>Every live object of the scene (and of the kept ones), in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        internal static void Register(GameObject go)
        {
            if (!go.registered) { go.registered = true; objects.Add(go); }
            foreach (Transform c in go.transform.children.ToList()) Register(c.gameObject);
        }

        /// <summary>Empties the world: every object, coroutine and pending call, the clock and the scene name.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Reset();
            Input.ResetInputAxes();
            PhotonNetwork.Reset();
            I2.Loc.LocalizationManager.Reset();
        }

        /// <summary>Runs one frame of the game.</summary>
        public static void Frame()
        {
            Time.Advance();
            foreach (Behaviour b in LiveBehaviours().ToList())
            {
                if (b.started || !b.live || b.destroyed) continue;
                b.started = true;
                object r = Call(b, "Start");
                if (r is IEnumerator e && b is MonoBehaviour mb && !mb.destroyed) StartCoroutine(mb, e, "Start");
            }
            // No FixedUpdate message is sent here. The only physics work is the physicsStep hook,
            // which runs once per frame before Update. Unity instead calls FixedUpdate on
            // behaviours zero or more times a frame, on a fixed timestep.
            physicsStep?.Invoke();
            foreach (Behaviour b in LiveBehaviours().ToList()) if (b.live && b.started && !b.destroyed) Call(b, "Update");
            RunCoroutines(false);
            foreach (Behaviour b in LiveBehaviours().ToList()) if (b.live && b.started && !b.destroyed) Call(b, "LateUpdate");
            RunCoroutines(true);
            float now = Time.time;
            foreach (var d in toDestroy.Where(d => d.at <= now).ToList())
            {
                toDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            objects.RemoveAll(o => o.destroyed);
            SceneManagement.SceneManager.FinishPendingLoad();
        }

        /// <summary>Runs frames until the condition holds or the count runs out; true when it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            foreach (GameObject go in objects)
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is Behaviour b && b.live) yield return b;
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
            {
                if (!(c is Behaviour b) || c.destroyed) continue;
                if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
                if (b.enabledRaw && !b.live && !b.destroyed && go.activeInHierarchy) { b.live = true; Call(b, "OnEnable"); }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelfRaw) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) Deactivate(child.gameObject);
            foreach (Component c in go.components.ToList())
            {
                if (!(c is Behaviour b)) continue;
                if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                if (b.live) { b.live = false; Call(b, "OnDisable"); }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) { toDestroy.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.SetParentRaw(null);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                if (b.live) { b.live = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type cur = t; cur != null && m == null; cur = cur.BaseType)
                m = cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(t, name)] = m;
            return m;
        }

        /// <summary>Calls a message on one object by name, like Unity; the result of the method, or null.</summary>
        internal static object Call(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length > (args?.Length ?? 0)) return null;
            try
            {
                return m.Invoke(target, ps.Length == 0 ? null : args.Take(ps.Length).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls a message by name on every behaviour of an object.</summary>
        public static void SendMessageTo(GameObject go, string method, params object[] args)
        {
            // A message that no behaviour has is skipped without a word, unlike
            // GameObject.SendMessage in Unity, which by default logs an error when nothing
            // receives it.
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) Call(c, method, args);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && which(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static bool Ready(Coroutine co, bool endPhase)
        {
            if (co.endOfFrame) return endPhase;
            if (endPhase) return false;
            switch (co.waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-5f;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endPhase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if (Ready(co, endPhase)) Step(co);
            }
        }

        static void Step(Coroutine co)
        {
            co.endOfFrame = false;
            co.waitingOn = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                    break;
                }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.waitingOn = w;
                        co.resumeAt = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.endOfFrame = true;
                        return;
                    default:
                        co.waitingOn = y;
                        return;
                }
            }
            co.done = true;
            coroutines.Remove(co);
        }
    }
}
