using System;

namespace QuaraNo.Cms.Signals
{
    /// <summary>
    /// The request does not accept text/event-stream.
    /// </summary>
    public class EventStreamNotSupportedException : Exception
    {
        public EventStreamNotSupportedException() : base("event-stream not supported")
        {
        }
    }
}
