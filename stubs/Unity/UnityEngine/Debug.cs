// Stand-in for the Unity engine: UnityEngine.Debug. Messages go to standard output with their level.
using System;

namespace UnityEngine
{
    public static class Debug
    {

        public static void Log(object message)
        {
            Write("Log", message, null);
        }

        public static void Log(object message, Object context)
        {
            Write("Log", message, context);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message, context);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("Warning", string.Format(format, args), null);
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            Write("Warning", string.Format(format, args), context);
        }

        public static void LogError(object message)
        {
            Write("Error", message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message, context);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("Error", string.Format(format, args), null);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            Write("Error", string.Format(format, args), context);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write("Exception", exception, context);
        }

        // A failed assertion is logged as an error; the game goes on, as in a Unity build.
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write("Assert", "Assertion failed", null);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write("Assert", message, null);
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Write("Assert", message, null);
            }
        }

        public static void Assert(bool condition, object message, Object context)
        {
            if (!condition)
            {
                Write("Assert", message, context);
            }
        }

        /// <summary>
        /// Appends the context object's name in brackets to the logged text, unlike Unity, which
        /// keeps the message as given and uses the context only to point at that object in the
        /// editor.
        /// </summary>
        private static void Write(string level, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            if (!ReferenceEquals(context, null))
            {
                text += " [" + context.name + "]";
            }
            Console.Out.WriteLine("[" + level + "] " + text);
        }
    }
}
