using System;

namespace QuaraNo.Cms.Signals
{
    /// <summary>
    /// Thrown by background work that stops because its client went away.
    /// </summary>
    public class CancelledException : Exception
    {
        public CancelledException() : base("Cancelled")
        {
        }
    }
}
