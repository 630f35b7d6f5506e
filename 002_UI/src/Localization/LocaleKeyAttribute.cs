using System;
using UnityEngine;

namespace Localization
{
    /// <summary>
    /// Marks a string field that holds a localization key rather than display text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocaleKeyAttribute : PropertyAttribute
    {
    }
}
