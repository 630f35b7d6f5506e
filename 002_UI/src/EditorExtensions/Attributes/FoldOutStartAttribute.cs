using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// Opens a named inspector foldout group at this field; groups nest until a matching
    /// <see cref="FoldOutEndAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FoldOutStartAttribute : PropertyAttribute
    {
        /// <param name="fontSize">Size of the group title; 0 keeps the inspector's default.</param>
        public FoldOutStartAttribute(string name, int fontSize = 0, int order = 0)
        {
        }
    }
}
