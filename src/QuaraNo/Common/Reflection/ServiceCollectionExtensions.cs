/*
 * Finds, in a DI service collection, the service types whose registration or implementation
 * implements a given interface, so they can be resolved one by one.
 */
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Common.Reflection
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// The service types of the registrations whose service or implementation type implements
        /// T (each once, in registration order). Resolve them with GetService(type).
        /// </summary>
        public static IEnumerable<Type> FindInheritsFromInterface<T>(this IServiceCollection services)
        {
            if (services == null) return Enumerable.Empty<Type>();

            // Open generic and keyed registrations are skipped; Distinct keeps the first
            // occurrence of a service type that was registered more than once.
            return services
                .Where(d => !d.ServiceType.IsGenericTypeDefinition && !d.IsKeyedService && ImplementsInterface(d, typeof(T)))
                .Select(d => d.ServiceType)
                .Distinct()
                .ToList();
        }

        internal static bool ImplementsInterface(ServiceDescriptor descriptor, Type interfaceType)
        {
            if (interfaceType.IsAssignableFrom(descriptor.ServiceType)) return true;

            // For instance registrations the runtime type of the instance is checked; a factory
            // registration has neither, so only its service type counts.
            var implementation = descriptor.IsKeyedService
                ? descriptor.KeyedImplementationType ?? descriptor.KeyedImplementationInstance?.GetType()
                : descriptor.ImplementationType ?? descriptor.ImplementationInstance?.GetType();

            return implementation != null && interfaceType.IsAssignableFrom(implementation);
        }
    }
}
