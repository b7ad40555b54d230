// Stand-in for UnityEngine.Object: the base of everything the engine owns, with Unity's null rule
// (a destroyed object compares equal to null and is false as a bool), Destroy, Instantiate (deep copy) and lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return instanceId; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object here marks its whole hierarchy through its root. Unity applies
            // DontDestroyOnLoad only to root GameObjects or components on them, and gives a
            // warning for a child instead.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        { return Cloner.Clone(original, parent, worldPositionStays, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        { return Cloner.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        { return Cloner.Clone(original, parent, true, position, rotation); }
    }

    /// <summary>Deep copy of an object tree, as Unity's Instantiate does: the serialized fields of every component
    /// are copied, and references that point inside the copied tree are pointed at the copy.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An object that has no GameObject is copied field by field: every instance field,
                // private and non-serialized ones too, shares its value with the original. Unity's
                // Instantiate copies only serialized data, so the clone's other fields keep what
                // its own construction gave them.
                Object copy = (Object)CloneObjectShallow(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (pos.HasValue) root.transform.position = pos.Value;
            if (rot.HasValue) root.transform.rotation = rot.Value;
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            // the copy joins the scene like a new object: Awake and OnEnable now, Start before its first Update
            Engine.Register(root);
            Engine.Activate(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfRaw = src.activeSelf;
            Transform t = go.transform, st = src.transform;
            map[st] = t;
            CopyTransform(st, t);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = nc;
                go.Attach(nc);
            }
            foreach (Transform child in st.children.ToList())
            {
                if (child.gameObject.destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentRaw(t);
                CopyTransform(child, cc.transform);
            }
            return go;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.localPositionRaw = s.localPositionRaw;
            d.localRotationRaw = s.localRotationRaw;
            d.localScaleRaw = s.localScaleRaw;
            if (s is RectTransform sr && d is RectTransform dr) CopyFields(sr, dr, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (Type cur = t; cur != null && cur != typeof(Behaviour) && cur != typeof(Component) && cur != typeof(Object); cur = cur.BaseType)
                foreach (FieldInfo f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !IsEngineType(cur)) continue;
                    if (IsEngineType(cur) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map, bool transformOnly = false)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledRaw = sb.enabledRaw;
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                if (!transformOnly || f.DeclaringType == typeof(RectTransform))
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || depth > 8) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized) f.SetValue(n, CloneValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            // Other reference values, such as a Dictionary or a class not marked Serializable, end
            // up shared between the original and the copy. Unity does not serialize such fields,
            // so its clone keeps whatever its own constructor and field initializers set.
            return v;
        }

        static object CloneObjectShallow(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            for (Type cur = original.GetType(); cur != null && cur != typeof(Object); cur = cur.BaseType)
                foreach (FieldInfo f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.GetValue(original));
            return copy;
        }
    }
}
