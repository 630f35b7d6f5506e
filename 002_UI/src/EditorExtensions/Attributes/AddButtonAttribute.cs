using System;

namespace EditorExtensions.Attributes
{
    /// <summary>
    /// Draws an inspector button that invokes the named method of the inspected object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AddButtonAttribute : Attribute
    {
        /// <param name="order">Buttons are drawn in ascending order.</param>
        /// <param name="playModeOnly">Shows the button only while the game is playing.</param>
        public AddButtonAttribute(string label, string methodName, int order = 0, bool playModeOnly = false)
        {
        }
    }
}
