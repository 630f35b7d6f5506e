// Replacement of Behavior Designer's BehaviorManager: runs one pass of a Behavior's tree when ticked.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Trees run only when ticked (the game ticks them itself, from TreeTicker). One pass of a tree:
    /// - On the tree's first pass every task gets its owner, a null shared-variable field gets a fresh
    ///   instance, and every task gets OnAwake once (depth-first, parents first).
    /// - The pass evaluates from the root. A reached task first gets OnStart if it was not Running at
    ///   the end of its previous evaluation; then a leaf's OnUpdate gives its status, and a Sequence or
    ///   Selector gets its status from its children (Inactive from OnUpdate counts as Failure).
    ///   A task that ends with Success or Failure gets OnEnd at once.
    /// - After the pass, every task that was Running and was not reached in this pass (a branch above
    ///   it in a Selector now succeeds or runs, or a Sequence before it failed) gets OnEnd.
    /// So conditionals are re-checked every pass, and a higher branch takes over from a running lower one.
    /// Exceptions thrown by tasks are not caught.
    /// </summary>
    public class BehaviorManager
    {
        private static BehaviorManager s_Instance;

        public static BehaviorManager instance => s_Instance ??= new BehaviorManager();

        /// <summary>Runs one pass of the behavior's tree, if it is active and enabled and has a tree.</summary>
        public void Tick(Behavior behavior)
        {
            if (behavior == null || !behavior.isActiveAndEnabled) return;
            Task root = behavior.RootTask;
            if (root == null) return;
            if (behavior.m_Tasks == null) Awaken(behavior, root);
            int pass = ++behavior.m_Pass;
            Run(root, pass);
            foreach (var task in behavior.m_Tasks)
            {
                if (!task.m_Running || task.m_Pass == pass) continue;
                task.m_Running = false;
                task.OnEnd();
            }
        }

        private static void Awaken(Behavior behavior, Task root)
        {
            var tasks = new List<Task>();
            Collect(root, tasks);
            behavior.m_Tasks = tasks;
            foreach (var task in tasks)
            {
                task.m_Owner = behavior;
                task.m_Running = false;
                task.m_Pass = 0;
                TreeCopy.FillSharedVariables(task);
            }
            foreach (var task in tasks) task.OnAwake();
        }

        private static void Collect(Task task, List<Task> into)
        {
            if (task == null || into.Contains(task)) return;
            into.Add(task);
            if (task is ParentTask parent)
                foreach (var child in parent.Children) Collect(child, into);
        }

        private static TaskStatus Run(Task task, int pass)
        {
            task.m_Pass = pass;
            if (!task.m_Running) task.OnStart();
            TaskStatus status = task is ParentTask parent ? parent.Evaluate(child => Run(child, pass)) : task.OnUpdate();
            if (status == TaskStatus.Inactive) status = TaskStatus.Failure;
            task.m_Running = status == TaskStatus.Running;
            if (!task.m_Running) task.OnEnd();
            return status;
        }
    }
}
