// Stand-in of the Unity engine: base object, destroy, find and instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal int id = ++lastId;
        internal bool destroyed, doomed;
        string objectName = "";

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : objectName; }
            set { if (this is Component c && c.go != null) c.go.name = value; else objectName = value; }
        }

        public int GetInstanceID() { return id; }
        public override string ToString() { return name; }
        /// <summary>
        /// Compares references only, so a destroyed object does not equal null here, while Unity's
        /// Equals uses the same destroyed-counts-as-null test as ==. GetHashCode is also the .NET
        /// default here, not the instance ID.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null) return;
            if (t <= 0f) obj.doomed = true;
            StandIn.destroys.Add((obj, t > 0f ? Time.time + t : float.MinValue));
        }

        public static void DestroyImmediate(Object obj) { StandIn.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in StandIn.objects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return CloneTree(go, new Dictionary<Object, Object>()) as T;
            if (original is Component comp)
            {
                var map = new Dictionary<Object, Object>();
                CloneTree(comp.go, map);
                return (T)map[comp];
            }
            var copy = (Object)original.MemberwiseClone();
            copy.id = ++lastId;
            copy.destroyed = copy.doomed = false;
            for (Type t = copy.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy);
                    if (v is Array a) f.SetValue(copy, a.Clone());
                    else if (IsList(f.FieldType) && v != null) f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                }
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject root = CopyObjects(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            root.name = original.name + "(Clone)";
            root.tf.localPosition = original.tf.position;
            root.tf.localRotation = original.tf.rotation;
            if (root.activeInHierarchy) StandIn.Propagate(root, true);
            return root;
        }

        static GameObject CopyObjects(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { activeSelf = original.activeSelf, layer = original.layer };
            map[original] = go;
            Transform from = original.transform, to = go.transform;
            if (from is RectTransform rf)
            {
                RectTransform rt = go.ToRectTransform();
                rt.sizeDelta = rf.sizeDelta;
                rt.pivot = rf.pivot;
                to = rt;
            }
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.parentT = parent;
            parent?.kids.Add(to);
            map[from] = to;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                if (c is Behaviour b) ((Behaviour)copy).enabledSelf = b.enabledSelf;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.kids) CopyObjects(child.gameObject, to, map);
            return go;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly != typeof(Object).Assembly && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    if (CopyValue(f.GetValue(from), map, out object value)) f.SetValue(to, value);
                }
        }

        static bool CopyValue(object v, Dictionary<Object, Object> map, out object copy)
        {
            copy = v;
            // A null is kept as null, and a class value further down is copied by its runtime
            // type. Unity's serializer instead gives a null field of a custom serializable class a
            // new instance, and it copies such a field by its declared type, dropping subclass
            // data.
            if (v == null || v is string || v is ValueType) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) copy = mapped;
                return true;
            }
            Type type = v.GetType();
            if (v is Array a && a.Rank == 1)
            {
                var array = (Array)a.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    if (!CopyValue(a.GetValue(i), map, out object e)) return false;
                    array.SetValue(e, i);
                }
                copy = array;
                return true;
            }
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    if (!CopyValue(item, map, out object e)) return false;
                    list.Add(e);
                }
                copy = list;
                return true;
            }
            bool plain = type.Assembly == typeof(Object).Assembly || type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
            if (!plain || v is Delegate) return false;
            copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, type, map);
            return true;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
    }
}
