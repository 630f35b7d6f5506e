using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// Draws the referenced asset's own fields inline in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EmbedAttribute : PropertyAttribute
    {
    }
}
