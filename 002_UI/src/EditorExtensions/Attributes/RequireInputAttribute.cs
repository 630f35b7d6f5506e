using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// Marks a serialized reference that must be assigned in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RequireInputAttribute : PropertyAttribute
    {
    }
}
