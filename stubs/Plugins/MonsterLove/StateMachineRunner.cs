// Replacement of MonsterLove's StateMachineRunner: the component whose Update drives the current state's _Update.
using System.Collections.Generic;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    /// <summary>Added to the owner's game object by StateMachine&lt;T&gt;.Initialize; one runner serves
    /// every machine of that object, in the order they were made.</summary>
    public class StateMachineRunner : MonoBehaviour
    {
        private readonly List<System.Action> m_Updates = new List<System.Action>();

        internal void Add(System.Action update) => m_Updates.Add(update);

        private void Update()
        {
            foreach (var update in m_Updates.ToArray()) update();
        }
    }
}
