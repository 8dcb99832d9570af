// Stand-in host API (no Unity counterpart): runs frames, resets the world, authors scenes and prefabs for the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        // Set by Application.Quit: the host loop has ended, Step and Run run no more frames until Reset.
        public static bool QuitRequested { get; internal set; }

        // Runs whole frames. Order of a frame: time advances; input edges (down / up of this frame); fixed steps
        // (Start for new behaviours, FixedUpdate, Physics.Simulate, WaitForFixedUpdate coroutines) while 0.02 s of
        // scaled time fit; Start for new behaviours; Update; coroutines (null, WaitForSeconds, custom waits);
        // engine updates; LateUpdate; OnGUI; WaitForEndOfFrame coroutines; pending Destroy; pending scene load.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) PlayerLoop.Frame();
        }

        // Runs frames until that much unscaled time has passed.
        public static void Run(float seconds)
        {
            double end = Time.s_Unscaled + seconds - 1e-6;
            while (Time.s_Unscaled < end && !QuitRequested) PlayerLoop.Frame();
        }

        // A clean start: every object destroyed (prefabs too), time, input, scenes, cursor and screen back to
        // their defaults, PlayerPrefs read again from disk, engine parts reset.
        public static void Reset()
        {
            PlayerLoop.Reset();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            QuitRequested = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Application.targetFrameRate = -1;
            Physics.ResetState();
            RenderSettings.ResetState();
            QualitySettings.ResetState();
            AudioListener.ResetState();
            XR.XRSettings.ResetState();
        }

        // OnValidate on every script of the hierarchy, inactive ones included, as the editor does while authoring.
        public static void Validate(GameObject root)
        {
            foreach (GameObject go in PlayerLoop.Tree(root))
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb) Messages.Send(mb, "OnValidate");
        }

        // OnApplicationFocus(focus) to every enabled script, as when the game window gains or loses focus.
        public static void Focus(bool focus) => PlayerLoop.SendToAll("OnApplicationFocus", focus, true);

        // Sets a field by name (any access level, base classes included), as a scene file does. Numbers are
        // converted to the field's type, a GameObject given for a component field gives that component (and a
        // component for a GameObject field its object), any sequence fills an array or List field.
        public static void Set(Object target, string field, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, flags);
                if (f == null) continue;
                f.SetValue(target, Convert(value, f.FieldType));
                return;
            }
            throw new ArgumentException(target.GetType().Name + " has no field '" + field + "'");
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type))
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) return c;
            if (value is Component comp && type == typeof(GameObject)) return comp.gameObject;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if ((type.IsArray || Serializer.IsList(type)) && value is IEnumerable items && !(value is string))
            {
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = new List<object>();
                foreach (object x in items) list.Add(Convert(x, e));
                IList result = type.IsArray ? Array.CreateInstance(e, list.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                    if (type.IsArray) result[i] = list[i]; else result.Add(list[i]);
                return result;
            }
            if (value is IConvertible && type.IsPrimitive) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return value;
        }

        // Turns a built hierarchy into a prefab asset: out of the scene (no messages, not found, kept across scene
        // loads; its running scripts are disabled), root active so that Instantiate gives an active scene copy.
        // Build a prefab under an inactive root to keep its Awake from running at all.
        public static GameObject MakePrefab(GameObject go)
        {
            if (go.transform.parent != null) go.transform.SetParent(null, true);
            go.m_Asset = true;
            PlayerLoop.RefreshTree(go);
            go.m_ActiveSelf = true;
            return go;
        }
    }
}
