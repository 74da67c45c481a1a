using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.TrackMutations
{
    public static class MutationHandlerMiddlewareExtensions
    {
        /// <summary>
        /// Lets the caller register the handlers, starts the mutation tracker and adds a middleware
        /// that wakes it after every request that recorded a mutation.
        /// </summary>
        public static IApplicationBuilder UseMutationHandlerMiddleware(this IApplicationBuilder app, Action<MutationHandlerContainer> configure)
        {
            var tracker = app.ApplicationServices.GetRequiredService<MutationTracker<MutationHandlerContainer>>();
            configure?.Invoke(tracker.Container);
            tracker.Start();

            return app.Use(async (context, next) =>
            {
                await next();
                if (context.Items.ContainsKey(MutationLoggerHelper.RequestItemKey))
                    tracker.Set();
            });
        }
    }
}
