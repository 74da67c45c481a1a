using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuaraNo.Common.Reflection;

namespace QuaraNo.Common.Caching
{
    /// <summary>
    /// Works from the service collection itself, so every ICacheControl registered at start-up is
    /// found, whatever service type it was registered under.
    /// </summary>
    public class CacheControlService : ICacheControlService
    {
        private readonly IServiceCollection _services;
        private readonly ILogger<CacheControlService> _logger;

        public CacheControlService(IServiceCollection services, ILogger<CacheControlService> logger = null)
        {
            _services = services;
            _logger = logger;
        }

        public virtual List<Type> GetCacheControlTypes()
        {
            return _services.FindInheritsFromInterface<ICacheControl>().ToList();
        }

        public virtual void ForceUpdate(IServiceProvider serviceProvider)
        {
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var errors = new List<Exception>();
            using var scope = serviceProvider.CreateScope();

            foreach (var descriptor in _services.Where(d => IsCacheControl(d)))
            {
                // Scoped services are taken from a fresh scope: their caches live per scope, while
                // singletons come back as the shared instance either way.
                var provider = descriptor.Lifetime == ServiceLifetime.Scoped ? scope.ServiceProvider : serviceProvider;
                var resolved = descriptor.IsKeyedService
                    ? (provider as IKeyedServiceProvider)?.GetKeyedService(descriptor.ServiceType, descriptor.ServiceKey)
                    : provider.GetService(descriptor.ServiceType);

                if (resolved is ICacheControl cacheControl && done.Add(cacheControl))
                {
                    try
                    {
                        cacheControl.ForceUpdate();
                    }
                    catch (Exception ex)
                    {
                        // One failing cache must not keep the others from being reset.
                        _logger?.LogError(ex, "ForceUpdate of {Type} failed", cacheControl.GetType().FullName);
                        errors.Add(ex);
                    }
                }
            }

            if (errors.Count > 0) throw new AggregateException("ForceUpdate failed for one or more caches", errors);
        }

        private static bool IsCacheControl(ServiceDescriptor descriptor)
        {
            // Open generics have no instance to reset; transients would be new objects anyway.
            if (descriptor.ServiceType.IsGenericTypeDefinition) return false;
            if (descriptor.Lifetime == ServiceLifetime.Transient) return false;
            return ServiceCollectionExtensions.ImplementsInterface(descriptor, typeof(ICacheControl));
        }
    }
}
