using System;

namespace CalmeVel
{
    /// <summary>
    /// Base of the classes that hold module data. Dispose() runs the subclass's Dispose(bool),
    /// which frees the data once and sets Disposed.
    /// </summary>
    public abstract class BaseClass : IDisposable
    {
        protected bool Disposed = false;

        protected abstract void Dispose(bool Disposing);

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
