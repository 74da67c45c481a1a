using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.ErrorHandling;

namespace QuaraNo.Cms.Controllers
{
    /// <summary>
    /// Runs the CMS exception handlers for this action's exceptions (as the global filter does).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class CmsExceptionActionAttribute : ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            var handler = context.HttpContext.RequestServices.GetService<ICmsExceptionHandler>();
            var requestContext = context.HttpContext.RequestServices.GetService<CmsRequestContext>();
            handler?.OnException(requestContext, context);
        }
    }
}
