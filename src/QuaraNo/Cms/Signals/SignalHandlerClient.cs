using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Signals
{
    /// <summary>
    /// Streams messages to one client as server-sent events. Background work enqueues messages
    /// (also before the client connected: they wait in the queue); the request thread sends them
    /// until a message with State Done or Error, or until the client disconnects.
    /// </summary>
    public class SignalHandlerClient
    {
        /// <summary>
        /// A comment line goes out after this long without messages, so a dropped client is noticed.
        /// </summary>
        public static readonly TimeSpan KeepAlive = TimeSpan.FromSeconds(15);

        private readonly BlockingCollection<object> queue = new BlockingCollection<object>(new ConcurrentQueue<object>());

        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Raised once the event stream is open (headers and initial data sent).
        /// </summary>
        public Action OnConnected { get; set; }

        /// <summary>
        /// The open stream; null until CreateSignalHandlerAndWaitForMessages runs.
        /// </summary>
        public SignalHandle Handle { get; private set; }

        /// <summary>
        /// Thread-safe; messages after the stream ended are dropped.
        /// </summary>
        public void Enqueue(object message)
        {
            if (message == null || queue.IsAddingCompleted)
                return;
            try
            {
                queue.Add(message);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Opens the event stream on the response and blocks the request thread while it sends the
        /// queued messages. Returns when a terminal message was sent or the client went away.
        /// </summary>
        public void CreateSignalHandlerAndWaitForMessages(HttpContext httpContext, CmsRequestContext requestContext, CancellationToken cancellation, object initialData = null)
        {
            var service = httpContext.RequestServices?.GetService<SignalHandlerService>();
            Handle = new SignalHandle(Id);
            var source = service?.Register(Id, cancellation) ?? CancellationTokenSource.CreateLinkedTokenSource(cancellation);
            var token = source.Token;
            try
            {
                SseWriter.Start(httpContext.Response);
                if (initialData != null)
                    SseWriter.Write(httpContext.Response, initialData, token);

                OnConnected?.Invoke();

                while (true)
                {
                    if (!queue.TryTake(out var message, (int)KeepAlive.TotalMilliseconds, token))
                    {
                        SseWriter.WriteComment(httpContext.Response, "keep-alive", token);
                        continue;
                    }
                    SseWriter.Write(httpContext.Response, message, token);
                    if (SseWriter.IsTerminal(message))
                    {
                        Handle.Completed = true;
                        break;
                    }
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is IOException || token.IsCancellationRequested)
            {
                Handle.Cancelled = true;
            }
            finally
            {
                queue.CompleteAdding();
                service?.Unregister(Id);
                source.Dispose();
            }
        }
    }
}
