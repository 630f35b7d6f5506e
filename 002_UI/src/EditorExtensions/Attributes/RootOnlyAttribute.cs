using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// The field is filled from the behaviour's own game object: a component on it, or the
    /// object itself for a GameObject field. See <see cref="AutoFill"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RootOnlyAttribute : PropertyAttribute
    {
    }
}
