/*
 * Joins strings either at once or piecemeal: Add and AddLine append to one static buffer, and
 * Finish returns what has gathered and empties it, so text added by different callers between two
 * Finish calls comes out together.
 */
using System;
using System.Text;

namespace Core
{
    /// <summary>
    /// String helpers. Build joins its parts in one go; Add/AddLine gather text in a shared buffer that
    /// Finish returns and empties.
    /// </summary>
    public static class Str
    {
        public const string EMPTY = "";

        private static readonly StringBuilder s_Builder = new StringBuilder();

        public static string Build(params string[] parts)
        {
            return string.Concat(parts);
        }

        public static void Add(params string[] parts)
        {
            foreach (string part in parts)
            {
                s_Builder.Append(part);
            }
        }

        public static void AddLine(params string[] parts)
        {
            Add(parts);
            // Only '\n' ends a line; AddLine("a", "b") then Finish gives "ab\n".
            s_Builder.Append('\n');
        }

        public static string Finish()
        {
            string text = s_Builder.ToString();
            // Zeroing Length empties the buffer for the next gathering.
            s_Builder.Length = 0;
            return text;
        }

        /// <summary>
        /// Null counts as empty.
        /// </summary>
        public static bool IsEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool Equals(string a, string b)
        {
            return string.Equals(a, b, StringComparison.Ordinal);
        }

        public static bool StartsWith(string text, string prefix)
        {
            // Either argument null gives false.
            return text != null && prefix != null && text.StartsWith(prefix, StringComparison.Ordinal);
        }
    }
}
