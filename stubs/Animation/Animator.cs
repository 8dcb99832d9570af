// Stand-in for UnityEngine.Animator (Unity engine): parameters, speed, root-motion values, state behaviours and host-configured events; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // An animation clip's event as configured by the host: when the parameter is set, the
        // method is sent to the animator's object after delay seconds (scaled time).
        private class AnimatorEvent
        {
            public string parameter;
            public float delay;
            public string method;
            public object argument;
        }

        private class PendingEvent
        {
            public AnimatorEvent animEvent;
            public float timeLeft;
        }

        private float m_Speed = 1f;
        private List<AnimatorEvent> m_Events = new List<AnimatorEvent>();
        private List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();

        [NonSerialized] private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [NonSerialized] private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        // Bools and triggers; a trigger stays set until ResetTrigger.
        [NonSerialized] private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        // Bools set true with SetBool (not triggers): their state keeps looping while they stay true.
        [NonSerialized] private HashSet<string> m_HeldBools = new HashSet<string>();
        [NonSerialized] private List<PendingEvent> m_Pending = new List<PendingEvent>();
        [NonSerialized] private float m_StateTime;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // Root motion stand-ins: zero unless the host sets them.
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 deltaPosition { get; set; }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public int GetInteger(string name)
        {
            int value;
            return m_Ints.TryGetValue(name, out value) ? value : 0;
        }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            ArmEvents(name);
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[name] = value;
            ArmEvents(name);
        }

        // Setting a bool to true arms its events; setting it to false leaves the state, so its
        // pending events are dropped.
        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
            if (value)
            {
                m_HeldBools.Add(name);
                ArmEvents(name);
            }
            else
            {
                m_HeldBools.Remove(name);
                m_Pending.RemoveAll(p => p.animEvent.parameter == name);
            }
        }

        public void SetTrigger(string name)
        {
            m_Bools[name] = true;
            ArmEvents(name);
        }

        public void ResetTrigger(string name)
        {
            m_Bools[name] = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(1f, m_StateTime);
        }

        // Host API: a state behaviour of the controller; it gets OnStateUpdate every frame.
        public StateMachineBehaviour AddBehaviour(StateMachineBehaviour behaviour)
        {
            m_Behaviours.Add(behaviour);
            return behaviour;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in m_Behaviours)
                if (b is T found)
                    return found;
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> found = new List<T>();
            foreach (StateMachineBehaviour b in m_Behaviours)
                if (b is T t)
                    found.Add(t);
            return found.ToArray();
        }

        // Host API: an animation event. When `parameter` is set (SetTrigger, SetBool true,
        // SetFloat, SetInteger), `method` is sent to this object `delay` seconds later, with
        // `argument` if given. An event already waiting is not armed again, so a parameter set
        // every frame fires its event once every `delay` seconds; a bool kept true (a looping
        // state) fires it again every `delay` seconds until it is set false.
        public void AddEvent(string parameter, float delay, string method, object argument = null)
        {
            m_Events.Add(new AnimatorEvent { parameter = parameter, delay = delay, method = method, argument = argument });
        }

        private void ArmEvents(string parameter)
        {
            foreach (AnimatorEvent e in m_Events)
            {
                if (e.parameter != parameter || m_Pending.Exists(p => p.animEvent == e))
                    continue;
                m_Pending.Add(new PendingEvent { animEvent = e, timeLeft = e.delay });
            }
        }

        internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            m_StateTime += dt * m_Speed;

            AnimatorStateInfo state = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in m_Behaviours.ToArray())
                b.OnStateUpdate(this, state, 0);

            foreach (PendingEvent p in m_Pending.ToArray())
            {
                p.timeLeft -= dt;
                if (p.timeLeft > 0f || !m_Pending.Remove(p))
                    continue;
                gameObject.SendMessage(p.animEvent.method, p.animEvent.argument, SendMessageOptions.DontRequireReceiver);
                if (m_HeldBools.Contains(p.animEvent.parameter))
                    ArmEvents(p.animEvent.parameter);
            }

            gameObject.SendMessage("OnAnimatorMove", null, SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("OnAnimatorIK", 0, SendMessageOptions.DontRequireReceiver);
        }
    }
}
