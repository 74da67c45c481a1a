/*
 * Registers SignalHandlerService as one shared instance; unlike TryAdd, calling this twice adds a
 * second registration.
 */
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Signals
{
    public static class SignalServiceCollectionExtensions
    {
        public static IServiceCollection AddSignalHandler(this IServiceCollection services)
        {
            services.AddSingleton<SignalHandlerService>();
            return services;
        }
    }
}
