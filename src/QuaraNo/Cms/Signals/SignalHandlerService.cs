using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Extensions.Hosting;

namespace QuaraNo.Cms.Signals
{
    /// <summary>
    /// The open event streams; ends them all when the program stops, so a held request does not
    /// keep the host from shutting down.
    /// </summary>
    public class SignalHandlerService
    {
        private readonly ConcurrentDictionary<string, CancellationTokenSource> streams = new ConcurrentDictionary<string, CancellationTokenSource>();

        public SignalHandlerService(IHostApplicationLifetime lifetime = null)
        {
            lifetime?.ApplicationStopping.Register(CancelAll);
        }

        public int Count => streams.Count;

        /// <summary>
        /// A token that ends with the request or with the program; dispose the result to unregister.
        /// </summary>
        public CancellationTokenSource Register(string id, CancellationToken requestAborted)
        {
            var source = CancellationTokenSource.CreateLinkedTokenSource(requestAborted);
            streams[id] = source;
            return source;
        }

        public void Unregister(string id)
        {
            streams.TryRemove(id, out _);
        }

        public void CancelAll()
        {
            foreach (var source in streams.Values)
            {
                try
                {
                    source.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
