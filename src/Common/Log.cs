using System;
using System.Diagnostics;

namespace Evvonex.Common
{
    /// <summary>
    /// Writes messages through <see cref="System.Diagnostics.Trace"/> with the level as category, so
    /// the program's trace listeners receive them.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Levels of the messages, written as the trace category.
        /// </summary>
        public enum TraceLevel
        {
            Error,
            Warning,
            Debug,
            DetailedFlow
        }

        /// <summary>
        /// Writes an error and returns the written message.
        /// </summary>
        public static string Error(string format, params object[] args)
        {
            return Write(TraceLevel.Error, Format(format, args));
        }

        /// <summary>
        /// Writes an error followed by the exception and returns the written message.
        /// </summary>
        public static string Error(Exception exception, string format, params object[] args)
        {
            return Write(TraceLevel.Error, Format(format, args) + Environment.NewLine + exception);
        }

        public static void Warning(string format, params object[] args)
        {
            Write(TraceLevel.Warning, Format(format, args));
        }

        public static void DebugFlow(string format, params object[] args)
        {
            Write(TraceLevel.Debug, Format(format, args));
        }

        public static void DetailedFlow(string format, params object[] args)
        {
            Write(TraceLevel.DetailedFlow, Format(format, args));
        }

        /// <summary>
        /// Writes the message and indents all that is written until the result is disposed.
        /// </summary>
        public static IDisposable GetIndenter(TraceLevel level, string format, params object[] args)
        {
            Write(level, Format(format, args));

            return new Indenter();
        }

        #region private members

        /// <summary>
        /// A message with no arguments is written as it is, so it may hold braces.
        /// </summary>
        internal static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        private static string Write(TraceLevel level, string message)
        {
            Trace.WriteLine(message, level.ToString());

            return message;
        }

        private class Indenter : IDisposable
        {
            public Indenter()
            {
                Trace.Indent();
            }

            public void Dispose()
            {
                Trace.Unindent();
            }
        }
        #endregion
    }
}
