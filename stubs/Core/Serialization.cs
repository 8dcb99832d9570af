// Stand-in for Unity's serializer (Unity engine): which fields are serialized, new-component defaults, Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Fields kept by Unity's serializer. Project types: public or [SerializeField] (or [SerializeReference]),
        // not [NonSerialized], not readonly, of a serializable type. Stand-in engine types: every instance field
        // that is not [NonSerialized] (their runtime state is marked so) and not a delegate.
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (IsSerialized(f)) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static bool IsCoreBase(Type t) => t == typeof(object) || t == typeof(ValueType) || t == typeof(Object)
            || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == s_Engine) return true;
            if (f.IsDefined(typeof(SerializeReference), false)) return true;
            if (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.IsArray && t.GetArrayRank() != 1) return false;
            if (t.IsArray || IsList(t))
            {
                Type e = ElementType(t);
                return !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (t.IsInterface || t.IsAbstract || t.ContainsGenericParameters) return false;
            if (t.Assembly == s_Engine) return true;
            if (t.FullName == null || t.FullName.StartsWith("System.")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // A new component as Unity's serializer makes it: serialized strings, arrays and lists of project
        // scripts start empty rather than null, and serializable class fields get an instance.
        internal static void InitNew(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == s_Engine || f.IsDefined(typeof(SerializeReference), false)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Activator.CreateInstance(ft);
                    else if (!typeof(Object).IsAssignableFrom(ft)) v = New(ft);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (!(v is Object) && !(v is string) && !(v is IList) && !ft.IsPrimitive && !ft.IsEnum && ft.Assembly != s_Engine)
                {
                    InitNew(v, depth + 1);
                    if (ft.IsValueType) f.SetValue(obj, v);
                }
            }
        }

        // A copy of a field value for Instantiate: references into the copied hierarchy are re-pointed through
        // map, arrays / lists / dictionaries become new containers, serializable plain classes are deep-copied.
        internal static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 10) return v;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) r.Add(Copy(x, map, depth + 1));
                return r;
            }
            if (v is IDictionary d && t.IsGenericType)
            {
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) r[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
                return r;
            }
            if (t.IsValueType && t.Assembly == s_Engine || !IsSerializableType(t)) return v;
            // Every reference gets its own copy, so two [SerializeReference] fields that share one
            // instance end up with separate instances in the clone. Unity keeps such managed
            // references shared within the copied object.
            object c = New(t);
            CopyFields(v, c, map, depth + 1);
            return c;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }
    }

    internal static class Cloner
    {
        // Instantiate: a GameObject or component clones the whole hierarchy (messages after every field is
        // copied); any other object (mesh, material...) is copied on its own.
        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation, Transform parent, bool worldStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = original.MemberClone();
                copy.NewId();
                Serializer.CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcRoot, null, map);
            root.name = srcRoot.name + "(Clone)";
            Transform t = root.transform, s = srcRoot.transform;
            if (parent != null) t.SetParentRaw(parent);
            if (placed) { t.position = position; t.rotation = rotation; }
            else if (parent == null || worldStays) { t.position = s.position; t.rotation = s.rotation; }

            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component src) || src is Transform) continue;
                Serializer.CopyFields(src, pair.Value, map);
                if (pair.Value is MonoBehaviour mb) Serializer.InitNew(mb);
            }
            PlayerLoop.RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null)
            {
                tag = src.tag, layer = src.layer, isStatic = src.isStatic,
                m_ActiveSelf = src.m_ActiveSelf
            };
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParentRaw(parent.transform);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
                CloneTree(child.gameObject, go, map);
            return go;
        }
    }
}
