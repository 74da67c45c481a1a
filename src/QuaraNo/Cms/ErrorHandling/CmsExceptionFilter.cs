using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.ErrorHandling
{
    /// <summary>
    /// The global MVC exception filter: hands the exception to the CMS handler chain.
    /// </summary>
    public class CmsExceptionFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            var services = context.HttpContext.RequestServices;
            services.GetService<ICmsExceptionHandler>()?.OnException(services.GetService<CmsRequestContext>(), context);
        }
    }
}
