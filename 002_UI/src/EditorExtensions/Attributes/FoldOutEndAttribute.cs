using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// Closes the innermost open foldout group after this field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FoldOutEndAttribute : PropertyAttribute
    {
    }
}
