// Stand-in for Unity's player loop (Unity engine): the object registry, enable/disable messages, destroy queue and frame order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        // Every GameObject that exists, scene objects and prefabs, in creation order.
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        // While a scene is being built, Awake/OnEnable wait until the whole scene exists (as a scene file loads).
        internal static bool s_Building;
        static readonly List<(Object obj, double due)> s_DestroyQueue = new List<(Object, double)>();

        // Brings a behaviour's messages in line with its state: Awake once active, OnEnable/OnDisable as it
        // becomes enabled-and-active or stops being so; an inactive object's coroutines stop.
        internal static void Refresh(Component c)
        {
            if (s_Building || c.m_Destroyed || !(c is Behaviour b)) return;
            var mb = b as MonoBehaviour;
            if (!b.m_Awoken && c.gameObject.activeInHierarchy && !c.gameObject.m_Dying)
            {
                b.m_Awoken = true;
                if (mb != null) Messages.Send(mb, "Awake");
                if (b.m_Destroyed) return;
            }
            bool active = c.gameObject.activeInHierarchy;
            bool live = b.m_Enabled && active && !c.gameObject.m_Dying;
            if (live != b.m_Live)
            {
                b.m_Live = live;
                if (mb != null) Messages.Send(mb, live ? "OnEnable" : "OnDisable");
                else b.EngineEnable(live);
            }
            if (!active && mb != null) Coroutine.StopAll(mb);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (GameObject g in Tree(go))
                foreach (Component c in g.m_Components.ToArray()) Refresh(c);
        }

        // The object and all its descendants, parents first.
        internal static List<GameObject> Tree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.m_Children) list.Add(child.gameObject);
            return list;
        }

        internal static void Build(Action build)
        {
            s_Building = true;
            try { build(); }
            finally { s_Building = false; }
            foreach (GameObject go in s_Objects.ToArray())
                foreach (Component c in go.m_Components.ToArray()) Refresh(c);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj) s_DestroyQueue.Add((obj, Time.s_Time + t));
        }

        internal static void ProcessDestroyQueue()
        {
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].due > Time.s_Time + 1e-6) continue;
                Object o = s_DestroyQueue[i].obj;
                s_DestroyQueue.RemoveAt(i);
                DestroyNow(o);
                i = -1; // OnDestroy may have queued more
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: obj.MarkDestroyed(); break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Dying) return;
            List<GameObject> tree = Tree(go);
            foreach (GameObject g in tree) g.m_Dying = true;
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray()) Refresh(c); // OnDisable, coroutines stop
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) { Coroutine.StopAll(mb); Messages.Send(mb, "OnDestroy"); }
            go.transform.SetParentRaw(null);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components) c.MarkDestroyed();
                g.MarkDestroyed();
                s_Objects.Remove(g);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                b.m_Enabled = false;
                Refresh(b);
                if (b is MonoBehaviour mb)
                {
                    Coroutine.StopAll(mb);
                    if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                }
            }
            c.gameObject.m_Components.Remove(c);
            c.MarkDestroyed();
        }

        // Every live (enabled and active) MonoBehaviour, in creation order.
        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour mb && mb.m_Live) list.Add(mb);
            return list;
        }

        internal static void SendToAll(string message, object arg = null, bool hasArg = false)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.m_Live && mb.m_Started) Messages.Send(mb, message, arg, hasArg);
        }

        // Start before a behaviour's first FixedUpdate or Update (again for objects made by a Start).
        static void RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> pending = Live().FindAll(mb => !mb.m_Started);
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (!mb.m_Live || mb.m_Started) continue;
                    mb.m_Started = true;
                    Messages.Send(mb, "Start");
                }
            }
        }

        static void EngineUpdates()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed || c is Behaviour b && !b.m_Enabled) continue;
                    try { c.EngineUpdate(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        // One whole frame.
        internal static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            while (Time.BeginFixedStep())
            {
                try
                {
                    RunStarts();
                    SendToAll("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                    Coroutine.Resume(Coroutine.Wait.Fixed);
                }
                finally { Time.s_InFixed = false; }
            }
            RunStarts();
            SendToAll("Update");
            Coroutine.Resume(Coroutine.Wait.Frame);
            EngineUpdates();
            SendToAll("LateUpdate");
            Event.s_Current = Input.KeyEvent();
            // OnGUI is sent once per frame here, with Event.current set to whatever Input.KeyEvent
            // gives. Unity calls OnGUI several times a frame: at least a Layout and a Repaint
            // event, plus one call per input event.
            SendToAll("OnGUI");
            Event.s_Current = null;
            Coroutine.Resume(Coroutine.Wait.EndOfFrame);
            // Queued destroys run here, after the end-of-frame coroutines have resumed. Unity
            // carries them out after the update loop and before rendering, so a WaitForEndOfFrame
            // coroutine there no longer sees the object.
            ProcessDestroyQueue();
            SceneManagement.SceneManager.LoadPending();
        }

        // Destroys everything, prefabs included, and clears the loop's state.
        internal static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go && go.transform.parent == null) DestroyGameObject(go);
            s_Objects.Clear();
            s_DestroyQueue.Clear();
            Coroutine.Clear();
            s_Building = false;
            Event.s_Current = null;
        }
    }
}
