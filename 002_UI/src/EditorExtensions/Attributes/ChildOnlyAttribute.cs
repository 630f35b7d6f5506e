using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// The field is filled from the children of the behaviour's game object, never from the
    /// object itself. See <see cref="AutoFill"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ChildOnlyAttribute : PropertyAttribute
    {
        public readonly bool IncludeInactive;

        public ChildOnlyAttribute(bool includeInactive)
        {
            IncludeInactive = includeInactive;
        }
    }
}
