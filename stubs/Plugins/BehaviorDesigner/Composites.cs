// Replacement of Behavior Designer's parent tasks: ParentTask, Composite, Sequence and Selector.
using System;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>A task with children; its status comes from its children, not from OnUpdate.</summary>
    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();

        /// <summary>Runs children through 'run' (which does the OnStart/OnUpdate/OnEnd bookkeeping)
        /// and returns this task's status.</summary>
        internal abstract TaskStatus Evaluate(Func<Task, TaskStatus> run);
    }

    public abstract class Composite : ParentTask { }

    /// <summary>Runs the children in order: stops at the first that fails or is Running and returns
    /// that; succeeds when all succeed (also when it has none).</summary>
    public class Sequence : Composite
    {
        internal override TaskStatus Evaluate(Func<Task, TaskStatus> run)
        {
            foreach (var child in Children)
            {
                var status = run(child);
                if (status != TaskStatus.Success) return status;
            }
            return TaskStatus.Success;
        }
    }

    /// <summary>Runs the children in order: stops at the first that succeeds or is Running and returns
    /// that; fails when all fail (also when it has none).</summary>
    public class Selector : Composite
    {
        internal override TaskStatus Evaluate(Func<Task, TaskStatus> run)
        {
            foreach (var child in Children)
            {
                var status = run(child);
                if (status != TaskStatus.Failure) return status;
            }
            return TaskStatus.Failure;
        }
    }
}
