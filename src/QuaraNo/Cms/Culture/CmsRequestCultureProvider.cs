using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Culture
{
    /// <summary>
    /// The culture the request context chose (session or domain culture), before the browser's.
    /// </summary>
    public class CmsRequestCultureProvider : RequestCultureProvider
    {
        public override Task<ProviderCultureResult> DetermineProviderCultureResult(HttpContext httpContext)
        {
            var culture = httpContext.RequestServices.GetService<CmsRequestContext>()?.GetCulture();
            if (culture == null)
            {
                return NullProviderCultureResult;
            }

            return Task.FromResult(new ProviderCultureResult(culture.Name));
        }
    }
}
