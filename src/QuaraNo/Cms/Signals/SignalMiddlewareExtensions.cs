using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.Features;

namespace QuaraNo.Cms.Signals
{
    public static class SignalMiddlewareExtensions
    {
        /// <summary>
        /// For event-stream requests: turns response buffering off, and treats the end of the
        /// stream by a client that went away as a normal end rather than an error.
        /// </summary>
        public static IApplicationBuilder UseSignalHandlerMiddleware(this IApplicationBuilder app)
        {
            return app.Use(async (context, next) =>
            {
                if (!context.Request.HasAcceptTypeEventStream())
                {
                    await next();
                    return;
                }

                context.Features.Get<IHttpResponseBodyFeature>()?.DisableBuffering();
                try
                {
                    await next();
                }
                catch (Exception ex) when ((ex is OperationCanceledException || ex is IOException) && context.RequestAborted.IsCancellationRequested)
                {
                }
            });
        }
    }
}
