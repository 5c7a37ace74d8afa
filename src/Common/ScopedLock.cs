using System;

namespace Evvonex.Common
{
    /// <summary>
    /// Base class whose instances are open scopes until they are disposed; each T has its own
    /// count on each thread.
    /// </summary>
    public abstract class ScopedLock<T> : IDisposable
    {
        [ThreadStatic]
        private static int _openScopes;

        protected ScopedLock()
        {
            _openScopes++;
        }

        /// <summary>
        /// True while a scope of T is open on the current thread.
        /// </summary>
        public static bool IsLocked
        {
            get { return _openScopes > 0; }
        }

        public void Dispose()
        {
            _openScopes--;
        }
    }
}
