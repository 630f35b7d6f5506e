// Replacement of MonsterLove's StateMachine<T>: an enum state machine calling the owner's <State>_Enter/_Exit/_Update by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    /// <summary>
    /// One machine per owner. The owner's methods named "&lt;State&gt;_Enter", "&lt;State&gt;_Exit" and
    /// "&lt;State&gt;_Update" (any access level, declared on the owner's class or a base class, no
    /// parameters, returning void) are bound once in Initialize; a missing one is simply not called.
    /// A change runs: old _Exit, LastState = old, State = new, new _Enter, then the Changed event.
    /// Changing to the state the machine is already in does nothing. Before the first change there is
    /// no current state: State and LastState read default(T), and the first change always enters.
    /// _Update of the current state runs once a frame from a StateMachineRunner component on the
    /// owner's game object (during that component's Update, so only while it is active and enabled).
    /// </summary>
    public class StateMachine<T> where T : struct, Enum
    {
        private sealed class Callbacks
        {
            public System.Action Enter, Exit, Update;
        }

        private readonly Dictionary<T, Callbacks> m_Callbacks = new Dictionary<T, Callbacks>();
        private bool m_HasState;

        public event Action<T> Changed;

        public T State { get; private set; }
        public T LastState { get; private set; }

        private StateMachine(MonoBehaviour owner)
        {
            foreach (T state in Enum.GetValues(typeof(T)))
            {
                string name = Enum.GetName(typeof(T), state);
                m_Callbacks[state] = new Callbacks
                {
                    Enter = Bind(owner, name + "_Enter"),
                    Exit = Bind(owner, name + "_Exit"),
                    Update = Bind(owner, name + "_Update"),
                };
            }
        }

        public static StateMachine<T> Initialize(MonoBehaviour component)
        {
            if (component == null) throw new ArgumentNullException(nameof(component));
            var machine = new StateMachine<T>(component);
            var runner = component.GetComponent<StateMachineRunner>();
            if (runner == null) runner = component.gameObject.AddComponent<StateMachineRunner>();
            runner.Add(machine.RunUpdate);
            return machine;
        }

        public void ChangeState(T newState)
        {
            if (m_HasState && EqualityComparer<T>.Default.Equals(State, newState)) return;
            if (m_HasState)
            {
                m_Callbacks[State].Exit?.Invoke();
                LastState = State;
            }
            State = newState;
            m_HasState = true;
            if (m_Callbacks.TryGetValue(newState, out var entered)) entered.Enter?.Invoke();
            Changed?.Invoke(newState);
        }

        private void RunUpdate()
        {
            if (m_HasState && m_Callbacks.TryGetValue(State, out var current)) current.Update?.Invoke();
        }

        private static System.Action Bind(MonoBehaviour owner, string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
                if (m == null) continue;
                if (m.ReturnType != typeof(void)) return null;
                return (System.Action)Delegate.CreateDelegate(typeof(System.Action), owner, m);
            }
            return null;
        }
    }
}
