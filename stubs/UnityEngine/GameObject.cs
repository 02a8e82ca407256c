// Stand-in of the Unity engine: game objects and their components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tf;
        internal bool asset, dontDestroy;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            tf = new Transform { go = this };
            components.Add(tf);
            StandIn.objects.Add(this);
        }

        public Transform transform { get { return tf; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here, where Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (tf.parentT == null || tf.parentT.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) StandIn.Propagate(this, value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// RequireComponent is ignored here and the required types are not added along, whereas
        /// Unity's AddComponent adds them.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b && !asset && activeInHierarchy) StandIn.Activate(b);
            return c;
        }

        internal RectTransform ToRectTransform()
        {
            if (tf is RectTransform rect) return rect;
            Transform old = tf;
            var r = new RectTransform { go = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, parentT = old.parentT };
            r.kids.AddRange(old.kids);
            foreach (Transform k in r.kids) k.parentT = r;
            if (old.parentT != null) old.parentT.kids[old.parentT.kids.IndexOf(old)] = r;
            components[0] = tf = r;
            old.destroyed = true;
            return r;
        }

        /// <summary>
        /// Any T is searched for, and default is returned when nothing matches. Unity throws an
        /// ArgumentException when T is neither a Component nor an interface.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components) if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy) CollectInChildren(found);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found)
        {
            found.AddRange(GetComponents<T>());
            foreach (Transform k in tf.kids) if (k.go.activeSelf) k.go.CollectInChildren(found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tf; t != null; t = t.parentT)
                if (t.go.activeInHierarchy && t.go.GetComponent<T>() is T found) return found;
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour) StandIn.Send(c, methodName);
        }

        internal void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform k in tf.kids) k.go.Collect(list);
        }
    }
}
