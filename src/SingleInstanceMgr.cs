using System;
using System.Threading;

namespace DYMOScale
{
    /// <summary>
    /// Object to manage a single instance of the program
    /// </summary>
    internal class SingleInstanceMgr : IDisposable
    {
        private bool _disposed;
        private Mutex _mutex;
        /// <summary>
        /// Starts true; the Mutex constructor overwrites it with whether this process created the
        /// mutex.
        /// </summary>
        private bool _created = true;

        /// <summary>
        /// Indicates whether the runtime is first created
        /// <para>If false, will disable the program from running because an instance is already created</para>
        /// </summary>
        internal bool Created => _created;



        /// <summary>
        /// Create a new instance
        /// </summary>
        internal SingleInstanceMgr()
        {
            // create a named mutex
            // High chance that only the first process can set this flag
            _mutex = new Mutex(true, "DymoScale.Run.Instance.lck", out _created);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool dispose)
        {
            // don't run
            if (_disposed) { return; }

            // dispose
            if (dispose)
            {
                // Disposing closes the handle without calling ReleaseMutex; the mutex is still
                // held until this process exits.
                _mutex.Dispose();
            }

            // Set after disposal, so a second Dispose call does nothing.
            _disposed = true;
        }
    }
}
