// Replacement of SRDebugger's options panel (lists an options object's actions and values, runs or sets one), in text form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SRDebugger
{
    /// <summary>
    /// The options of an object (the game's SROptions.Current) are the public instance methods without
    /// parameters and the public instance properties with a public setter, declared on its class.
    /// </summary>
    public static class OptionsPanel
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;

        private static IEnumerable<MethodInfo> Actions(Type type) =>
            type.GetMethods(Declared).Where(m => !m.IsSpecialName && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0);

        private static IEnumerable<PropertyInfo> Values(Type type) =>
            type.GetProperties(Declared).Where(p => p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null);

        /// <summary>The option names: actions first, then values, each in declaration order.</summary>
        public static List<string> Names(object options)
        {
            Type type = options.GetType();
            return Actions(type).Select(m => m.Name).Concat(Values(type).Select(p => p.Name)).ToList();
        }

        /// <summary>
        /// Runs the option named 'name' (case-insensitive): calls an action (value must be null or
        /// empty), sets a value from 'value' converted to its type (int, float, bool, enum by name,
        /// string; numbers in invariant culture), or with a null 'value' reads it. Returns one line
        /// saying what was done or why not. An exception thrown by the game's code is reported to
        /// EngineLoop.Report and named in the line.
        /// </summary>
        public static string Run(object options, string name, string value)
        {
            if (options == null) return "No options object.";
            Type type = options.GetType();
            MethodInfo action = Actions(type).FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
            if (action != null)
            {
                if (!string.IsNullOrEmpty(value)) return $"{action.Name} is an action and takes no value.";
                return Invoke(() => action.Invoke(options, null), $"Called {action.Name}().", action.Name);
            }
            PropertyInfo property = Values(type).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (property == null) return $"Unknown option '{name}'.";
            if (value == null)
                return property.GetGetMethod() != null ? $"{property.Name} = {Format(property.GetValue(options))}" : $"{property.Name} cannot be read.";
            if (!TryConvert(value, property.PropertyType, out object converted))
                return $"Bad value '{value}' for {property.Name} ({Describe(property.PropertyType)}).";
            return Invoke(() => property.SetValue(options, converted), $"Set {property.Name} = {Format(converted)}.", property.Name);
        }

        private static string Invoke(System.Action call, string done, string option)
        {
            try
            {
                call();
                return done;
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                EngineLoop.Report(inner);
                return $"{option} failed: {inner.GetType().Name}: {inner.Message}";
            }
        }

        private static bool TryConvert(string text, Type type, out object result)
        {
            result = null;
            text = text.Trim();
            if (type == typeof(string)) { result = text; return true; }
            if (type == typeof(int))
            {
                if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return false;
                result = i; return true;
            }
            if (type == typeof(float))
            {
                if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return false;
                result = f; return true;
            }
            if (type == typeof(bool))
            {
                if (!bool.TryParse(text, out bool b)) return false;
                result = b; return true;
            }
            if (type.IsEnum)
            {
                string match = Enum.GetNames(type).FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
                if (match == null) return false;
                result = Enum.Parse(type, match); return true;
            }
            return false;
        }

        private static string Describe(Type type) =>
            type.IsEnum ? "one of " + string.Join(", ", Enum.GetNames(type))
            : type == typeof(int) || type == typeof(float) || type == typeof(bool) || type == typeof(string) ? type.Name
            : "unsupported type " + type.Name;

        private static string Format(object value) =>
            value is float f ? f.ToString(CultureInfo.InvariantCulture) : value?.ToString() ?? "null";
    }
}
