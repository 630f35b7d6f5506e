// Replacement of Behavior Designer's task base classes: Task, Action, Conditional and TaskStatus.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    /// <summary>
    /// A node of a behavior tree. BehaviorManager.Tick calls the virtual methods (see BehaviorManager
    /// for when). The task's data is its public and [SerializeField] fields; a Behavior that copies a
    /// tree copies those and nothing else.
    /// </summary>
    public abstract class Task
    {
        // Bookkeeping of the tree runner, not task data.
        internal Behavior m_Owner;
        internal bool m_Running;
        internal int m_Pass;

        public GameObject gameObject => m_Owner != null ? m_Owner.gameObject : null;
        public Transform transform => m_Owner != null ? m_Owner.transform : null;

        /// <summary>A component of the owner's game object.</summary>
        public T GetComponent<T>() => m_Owner.GetComponent<T>();

        /// <summary>Once, on the tree's first pass, after the owner is set.</summary>
        public virtual void OnAwake() { }
        /// <summary>When the task is entered and was not Running at the end of the previous pass.</summary>
        public virtual void OnStart() { }
        /// <summary>Each time the task is reached in a pass.</summary>
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        /// <summary>When the task stops: it returned Success/Failure, or it was Running and was not reached again.</summary>
        public virtual void OnEnd() { }
        /// <summary>Read by priority-ordering composites (none is needed here; kept for the overrides).</summary>
        public virtual float GetPriority() => 0f;
    }

    /// <summary>A leaf that does something.</summary>
    public abstract class Action : Task { }

    /// <summary>A leaf that checks something.</summary>
    public abstract class Conditional : Task { }
}
