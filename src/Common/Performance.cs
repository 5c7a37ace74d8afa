using System;
using System.Diagnostics;

namespace Evvonex.Common
{
    /// <summary>
    /// Measures the time that a piece of work takes.
    /// </summary>
    public static class Performance
    {
        /// <summary>
        /// Starts a measurement; disposing the result logs the message with the time elapsed.
        /// </summary>
        public static Logger Log(string format, params object[] args)
        {
            return new Logger(Evvonex.Common.Log.Format(format, args));
        }

        /// <summary>
        /// One running measurement.
        /// </summary>
        public sealed class Logger : IDisposable
        {
            private readonly string _message;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            internal Logger(string message)
            {
                _message = message;
            }

            public void Dispose()
            {
                Evvonex.Common.Log.DetailedFlow("{0} ({1} ms)", _message, _stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
