// Replacement of Behavior Designer's Behavior component: holds the behavior tree a game object runs.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// The tree is scene data: the host builds it from task objects and sets RootTask. Like a tree
    /// serialized in a prefab, it is per instance: an Object.Instantiate clone of this component gets its
    /// own copy of the source's tree (made when the clone wakes or is first ticked), with the task data
    /// copied (public and [SerializeField] fields), shared variables still shared inside the copy, and
    /// references to the source's own objects pointed at the clone's (the list of those objects is a
    /// serialized field, so Instantiate remaps it). The tree runs only through BehaviorManager.Tick, and
    /// only while this component is active and enabled; disabling it ends the tasks that were Running.
    /// </summary>
    public class Behavior : MonoBehaviour
    {
        // Every tree given to a Behavior (its root and the objects it referred to then), by the number a
        // clone copies to find the tree it copies.
        private static readonly Dictionary<int, (Task Root, List<UnityEngine.Object> Objects)> s_TreeSources =
            new Dictionary<int, (Task, List<UnityEngine.Object>)>();
        private static int s_LastTreeId;

        [SerializeField] private int m_TreeId;
        [SerializeField] private List<UnityEngine.Object> m_TreeObjects = new List<UnityEngine.Object>();

        private Task m_Root;
        internal List<Task> m_Tasks;   // the tree in depth-first order, set on the first pass
        internal int m_Pass;

        /// <summary>The tree this component runs (a clone's own copy is made on first access).
        /// Setting it ends the Running tasks of the previous tree; the new tree is awoken on its first pass.</summary>
        public Task RootTask
        {
            get { EnsureTree(); return m_Root; }
            set
            {
                EndRunningTasks();
                m_Tasks = null;
                m_Pass = 0;
                Adopt(value);
            }
        }

        private void Adopt(Task root)
        {
            m_Root = root;
            m_TreeObjects = root != null ? TreeCopy.CollectObjects(root) : new List<UnityEngine.Object>();
            if (root == null) { m_TreeId = 0; return; }
            m_TreeId = ++s_LastTreeId;
            s_TreeSources[m_TreeId] = (root, m_TreeObjects);
        }

        /// <summary>Makes this clone's copy of its source's tree, if it has none yet.</summary>
        private void EnsureTree()
        {
            if (m_Root != null || m_TreeId == 0) return;
            if (!s_TreeSources.TryGetValue(m_TreeId, out var source)) return;
            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < source.Objects.Count && i < m_TreeObjects.Count; i++)
                if (!ReferenceEquals(source.Objects[i], null)) map[source.Objects[i]] = m_TreeObjects[i];
            Adopt(TreeCopy.Copy(source.Root, map));
        }

        internal void EndRunningTasks()
        {
            if (m_Tasks == null) return;
            foreach (var task in m_Tasks)
            {
                if (!task.m_Running) continue;
                task.m_Running = false;
                task.OnEnd();
            }
        }

        private void Awake() => EnsureTree();

        private void OnDisable() => EndRunningTasks();
    }
}
