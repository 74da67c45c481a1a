using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace QuaraNo.Cms.Signals
{
    /// <summary>
    /// Writes server-sent events: each message is one "data:" line of JSON (serialized as the
    /// JSON answers of the actions are) and a blank line.
    /// </summary>
    public static class SseWriter
    {
        public const string ContentType = "text/event-stream";

        private static readonly JsonSerializerOptions DefaultOptions = new JsonSerializerOptions() { PropertyNamingPolicy = null };

        /// <summary>
        /// Sets the event-stream headers and sends them, with buffering off.
        /// </summary>
        public static void Start(HttpResponse response)
        {
            response.HttpContext.Features.Get<IHttpResponseBodyFeature>()?.DisableBuffering();
            response.StatusCode = StatusCodes.Status200OK;
            response.ContentType = ContentType + "; charset=utf-8";
            response.Headers["Cache-Control"] = "no-cache";
            response.Headers["X-Accel-Buffering"] = "no";
            response.Body.FlushAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// True for a message whose State is Done or Error: the last one of a stream.
        /// </summary>
        public static bool IsTerminal(object message)
        {
            var state = message?.GetType().GetProperty("State")?.GetValue(message)?.ToString();
            return state == "Done" || state == "Error";
        }

        public static void WriteComment(HttpResponse response, string comment, CancellationToken cancellation)
        {
            var bytes = Encoding.UTF8.GetBytes(": " + comment + "\n\n");
            response.Body.WriteAsync(bytes, 0, bytes.Length, cancellation).GetAwaiter().GetResult();
            response.Body.FlushAsync(cancellation).GetAwaiter().GetResult();
        }

        public static void Write(HttpResponse response, object message, CancellationToken cancellation)
        {
            var options = response.HttpContext.RequestServices?.GetService<IOptions<Microsoft.AspNetCore.Mvc.JsonOptions>>()?.Value.JsonSerializerOptions
                ?? DefaultOptions;
            var json = JsonSerializer.Serialize(message, message?.GetType() ?? typeof(object), options);
            var bytes = Encoding.UTF8.GetBytes("data: " + json.Replace("\n", "\ndata: ") + "\n\n");
            response.Body.WriteAsync(bytes, 0, bytes.Length, cancellation).GetAwaiter().GetResult();
            response.Body.FlushAsync(cancellation).GetAwaiter().GetResult();
        }
    }
}
