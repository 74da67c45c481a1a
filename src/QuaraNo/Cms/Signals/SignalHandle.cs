using System.Threading;

namespace QuaraNo.Cms.Signals
{
    /// <summary>
    /// The open stream of one SignalHandlerClient.
    /// </summary>
    public class SignalHandle
    {
        public SignalHandle(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>
        /// True once the client disconnected (or the program stops).
        /// </summary>
        public bool Cancelled { get; internal set; }

        /// <summary>
        /// True once a terminal message (State Done or Error) was sent.
        /// </summary>
        public bool Completed { get; internal set; }
    }
}
