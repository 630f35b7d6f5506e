using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Localization
{
    /// <summary>
    /// Looks up display texts by key. The texts ship with the game in en.json, a flat object of
    /// key to text; a key without a text is shown as the key itself.
    /// </summary>
    public static class Locale
    {
        private const string TextsResource = "Localization.en.json";

        private static Dictionary<string, string> _texts;

        public static string GetLocal(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            return Texts.TryGetValue(key, out var text) ? text : key;
        }

        /// <param name="leadingSpace">
        /// Puts a space before the text, for texts appended straight after a number or another
        /// text ("5" + " seconds left").
        /// </param>
        public static string GetLocal(string key, bool leadingSpace)
        {
            var text = GetLocal(key);
            return leadingSpace && text.Length > 0 ? " " + text : text;
        }

        private static Dictionary<string, string> Texts => _texts ??= Load();

        private static Dictionary<string, string> Load()
        {
            try
            {
                using (var stream = typeof(Locale).Assembly.GetManifestResourceStream(TextsResource))
                {
                    if (stream == null)
                    {
                        Debug.LogError($"Locale: the texts '{TextsResource}' are missing from the game; keys are shown instead.");
                        return new Dictionary<string, string>();
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        return JsonSerializer.Deserialize<Dictionary<string, string>>(reader.ReadToEnd())
                               ?? new Dictionary<string, string>();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return new Dictionary<string, string>();
            }
        }
    }
}
