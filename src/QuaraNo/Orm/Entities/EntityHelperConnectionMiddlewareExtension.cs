/*
 * Adds a pipeline step that opens and disposes a throwaway connection before passing a request on.
 * When the open fails, it answers 503 with a plain-text message instead. A success is kept in a
 * static timestamp shared by all requests, so for the next 5 seconds requests skip the check.
 * Failures are not remembered, so every request retries. The provider and logger are resolved
 * once, when the pipeline is built.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace QuaraNo.Orm.Entities
{
    public static class EntityHelperConnectionMiddlewareExtension
    {
        private static readonly TimeSpan _recheck = TimeSpan.FromSeconds(5);
        private static DateTime _lastSuccess = DateTime.MinValue;

        /// <summary>
        /// Resolves the entity provider now (which registers it globally), and answers a request
        /// with 503 while the database cannot be reached. A success is trusted for 5 seconds.
        /// </summary>
        public static IApplicationBuilder UseTestConnectionMiddleware(this IApplicationBuilder app)
        {
            var provider = app.ApplicationServices.GetService<IEntityProviderHandler>();
            var logger = app.ApplicationServices.GetService<ILoggerFactory>()?.CreateLogger(nameof(EntityHelperConnectionMiddlewareExtension));

            return app.Use(async (context, next) =>
            {
                // With no provider registered, every request passes through unchecked.
                if (provider != null && DateTime.UtcNow - _lastSuccess > _recheck)
                {
                    try
                    {
                        await using var connection = provider.CreateConnection();
                        await connection.OpenAsync(context.RequestAborted);
                        // Stored only after the open succeeded.
                        _lastSuccess = DateTime.UtcNow;
                    }
                    catch (Exception e) when (!context.RequestAborted.IsCancellationRequested)
                    {
                        logger?.LogError(e, "The database cannot be reached");
                        context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
                        context.Response.ContentType = "text/plain; charset=utf-8";
                        await context.Response.WriteAsync("The database cannot be reached.");
                        return;
                    }
                }
                await next();
            });
        }
    }
}
