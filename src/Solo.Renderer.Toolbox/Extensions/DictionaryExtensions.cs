/*
 * Typed lookups over string dictionaries plus get-or-add and accumulate helpers. The string
 * readers all go through GetOrDefault, so a missing key yields null instead of throwing; they
 * differ only in how the found text is converted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Solo.Renderer.Toolbox.Extensions
{
    public static class DictionaryExtensions
    {
        public static string? GetString(this IDictionary<string, string> self, string key)
        {
            return self.GetParameterValue(key);
        }

        public static DateTime? GetDateTime(this IDictionary<string, string> self, string key)
        {
            var value = self.GetParameterValue(key);
            if (value != null)
            {
                // Unlike the Guid reader, malformed text is not caught here: DateTime.Parse throws
                // FormatException.
                return DateTime.Parse(value, CultureInfo.InvariantCulture);
            }
            return null;
        }

        public static Guid? GetGuidOrDefault(this IDictionary<string, string> self, string key)
        {
            var value = self.GetParameterValue(key);
            if (value == null)
            {
                return null;
            }
            // A missing key and unparseable text both give null, so callers cannot tell them
            // apart.
            return Guid.TryParse(value, out var guidValue) ? guidValue : null;
        }

        private static string? GetParameterValue(this IDictionary<string, string> self, string key)
        {
            return self.GetOrDefault(key);
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> self, TKey key)
        {
            // A missing key gives default(TValue): null for reference types, 0 for int.
            return self.TryGetValue(key, out var value) ? value : default;
        }

        /// <summary>
        /// The factory runs only when the key is absent, and its result is stored before being
        /// returned, so later calls reuse it.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> self, TKey key, Func<TKey, TValue> factory)
        {
            if (self.ContainsKey(key))
            {
                return self[key];
            }
            var newValue = factory(key);
            self.Add(key, newValue);
            return newValue;
        }

        /// <summary>
        /// Sums counts per key: self {a:2} merged with {a:3, b:1} becomes {a:5, b:1}; other is left
        /// unchanged.
        /// </summary>
        public static void MergeAdd<TKey>(this IDictionary<TKey, int> self, IDictionary<TKey, int> other)
        {
            foreach (var item in other)
            {
                if (self.ContainsKey(item.Key))
                {
                    self[item.Key] += item.Value;
                }
                else
                {
                    self.Add(item);
                }
            }
        }

        public static void SetOrAdd<TKey>(this IDictionary<TKey, TimeSpan> self, TKey key, TimeSpan value)
        {
            if (self.ContainsKey(key))
            {
                self[key] += value;
            }
            else
            {
                self.Add(key, value);
            }
        }
    }
}
