using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.Validation
{
    public static class CmsValidatorServiceCollectionExtensions
    {
        /// <summary>
        /// The services of form validation: the texts of the client-side validation messages.
        /// </summary>
        public static IServiceCollection AddCmsValidator(this IServiceCollection services)
        {
            services.TryAddTransient<ClientValidationMessages>();

            return services;
        }
    }
}
