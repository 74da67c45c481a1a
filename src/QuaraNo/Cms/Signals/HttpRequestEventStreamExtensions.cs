/*
 * Tells whether a request's Accept headers ask for an event stream, the content type named by
 * SseWriter.
 */
using Microsoft.AspNetCore.Http;

namespace QuaraNo.Cms.Signals
{
    public static class HttpRequestEventStreamExtensions
    {
        /// <summary>
        /// True when the client accepts text/event-stream.
        /// </summary>
        public static bool HasAcceptTypeEventStream(this HttpRequest request)
        {
            foreach (var accept in request.Headers.Accept)
            {
                // A case-insensitive substring test, so a combined value such as "text/html,
                // text/event-stream" also matches.
                if (accept != null && accept.Contains(SseWriter.ContentType, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
