// Stand-in for UnityEngine.JsonUtility (Unity engine): Unity's field rules on top of Newtonsoft.Json.
using System;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    // Serialized fields only (public or [SerializeField], never properties); Vector3 as {"x","y","z"}, Quaternion
    // with "w"; enums as numbers; object references as {"instanceID": id}, read back while that object lives.
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            return Fields(obj, 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            // This stub reads a top-level JSON array into an array T and builds a new instance
            // with its fields filled for a MonoBehaviour or ScriptableObject T. Unity throws an
            // ArgumentException in both cases: for JSON that is not an object, and for those
            // types, which it only fills through FromJsonOverwrite.
            return (T)Read(Parse(json), typeof(T), null, 0);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            Read(Parse(json), objectToOverwrite.GetType(), objectToOverwrite, 0);
        }

        static JToken Parse(string json)
        {
            try { return JToken.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static bool Included(FieldInfo f) => Serializer.IsSerializableType(f.FieldType) || f.IsDefined(typeof(SerializeReference), false);

        static JObject Fields(object obj, int depth)
        {
            var o = new JObject();
            foreach (FieldInfo f in Serializer.Fields(obj.GetType()))
                if (Included(f)) o[f.Name] = Write(f.GetValue(obj), f.FieldType, depth + 1);
            return o;
        }

        static JToken Write(object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t) || v is Object)
                return new JObject { ["instanceID"] = v is Object o && o ? o.GetInstanceID() : 0 };
            if (t == typeof(string)) return new JValue((string)v ?? "");
            if (t.IsEnum) return new JValue(Convert.ToInt64(v));
            if (t.IsPrimitive) return new JValue(v);
            if (t.IsArray || Serializer.IsList(t))
            {
                var a = new JArray();
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (v != null) foreach (object x in (IEnumerable)v) a.Add(Write(x, e, depth + 1));
                return a;
            }
            if (v == null)
            {
                if (depth > 7 || t.IsInterface || t.IsAbstract) return JValue.CreateNull();
                v = Serializer.New(t);
            }
            return Fields(v, depth);
        }

        static object Read(JToken tok, Type t, object existing, int depth)
        {
            if (tok.Type == JTokenType.Null) return t.IsValueType ? existing ?? Activator.CreateInstance(t) : null;
            if (depth > 0 && typeof(Object).IsAssignableFrom(t))
            {
                Object found = Object.FindById(tok.Type == JTokenType.Object ? (int?)tok["instanceID"] ?? 0 : 0);
                return t.IsInstanceOfType(found) ? found : null;
            }
            if (t == typeof(string)) return tok.Type == JTokenType.String ? (string)tok : tok.ToString();
            if (t.IsEnum) return Enum.ToObject(t, tok.ToObject<long>());
            if (t.IsPrimitive) return tok.ToObject(t);
            if (t.IsArray || Serializer.IsList(t))
            {
                var items = tok as JArray ?? new JArray();
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object x = Read(items[i], e, null, depth + 1);
                    if (t.IsArray) list[i] = x; else list.Add(x);
                }
                return list;
            }
            if (!(tok is JObject jo)) return existing;
            object target = existing ?? (t.IsInterface || t.IsAbstract ? null : Serializer.New(t));
            if (target == null || depth > 10) return target;
            foreach (FieldInfo f in Serializer.Fields(target.GetType()))
                if (Included(f) && jo.TryGetValue(f.Name, out JToken ft))
                    f.SetValue(target, Read(ft, f.FieldType, f.GetValue(target), depth + 1));
            return target;
        }
    }
}
