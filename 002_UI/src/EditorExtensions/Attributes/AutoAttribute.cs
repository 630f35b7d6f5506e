using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// The value is filled or derived by the editor. References and lists are found on the
    /// object or its children (see <see cref="AutoFill"/>); values such as numbers and flags are
    /// derived from other data by the editor and kept as authored at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AutoAttribute : PropertyAttribute
    {
    }
}
