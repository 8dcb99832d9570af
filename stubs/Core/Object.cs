// Stand-in for UnityEngine.Object (Unity engine): names, instance ids, fake null for destroyed objects, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        // Live objects by instance id (JsonUtility writes object references as {"instanceID": id}).
        static readonly Dictionary<int, WeakReference<Object>> s_ById = new Dictionary<int, WeakReference<Object>>();

        int m_Id;
        string m_Name = "";
        internal bool m_Destroyed;

        public Object() { NewId(); }

        internal void NewId()
        {
            m_Id = ++s_NextId;
            s_ById[m_Id] = new WeakReference<Object>(this);
        }

        internal void MarkDestroyed()
        {
            m_Destroyed = true;
            s_ById.Remove(m_Id);
        }

        internal static Object FindById(int id)
        {
            return s_ById.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && o ? o : null;
        }

        /// <summary>
        /// This getter still returns the name after the object is destroyed. Unity throws a
        /// MissingReferenceException when a destroyed object's name is read.
        /// </summary>
        public virtual string name { get => m_Name; set => m_Name = value; }

        public int GetInstanceID() => m_Id;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => m_Id;

        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        internal Object MemberClone() => (Object)MemberwiseClone();

        // Destroy: GameObjects and components go at the end of the frame, or once t seconds of game time passed.
        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.QueueDestroy(obj, t);

        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
            => (T)Cloner.Clone(original, false, default, default, null, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
            => (T)Cloner.Clone(original, false, default, default, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
            => (T)Cloner.Clone(original, true, position, rotation, parent, true);

        // Active scene objects only (prefabs and inactive objects are not found).
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in PlayerLoop.s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.m_Components)
                    if (c is T t && !c.m_Destroyed) found.Add(t);
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
    }
}
