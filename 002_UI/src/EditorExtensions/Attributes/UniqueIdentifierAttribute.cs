using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// Marks a string id that the editor keeps unique across assets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UniqueIdentifierAttribute : PropertyAttribute
    {
    }
}
