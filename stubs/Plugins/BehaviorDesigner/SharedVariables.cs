// Replacement of Behavior Designer's shared variables: SharedVariable, SharedVariable<T> and the typed ones the tasks use.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A value box that tasks hold in their fields. Two tasks share a variable by holding the same
    /// instance (the host binds them that way when it builds a tree); a task field left null gets a
    /// fresh, unshared instance on the tree's first pass.
    /// </summary>
    public abstract class SharedVariable { }

    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        public T Value
        {
            get => mValue;
            set => mValue = value;
        }
    }

    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) => new SharedFloat { mValue = value };
    }

    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) => new SharedTransform { mValue = value };
    }

    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) => new SharedGameObject { mValue = value };
    }

    public class SharedVector3 : SharedVariable<Vector3>
    {
        public static implicit operator SharedVector3(Vector3 value) => new SharedVector3 { mValue = value };
    }
}
