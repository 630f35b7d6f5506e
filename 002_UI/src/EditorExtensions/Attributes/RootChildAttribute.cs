using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// The field is filled from the children of the behaviour's game object, inactive ones
    /// included; a list gets every match. See <see cref="AutoFill"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RootChildAttribute : PropertyAttribute
    {
    }
}
