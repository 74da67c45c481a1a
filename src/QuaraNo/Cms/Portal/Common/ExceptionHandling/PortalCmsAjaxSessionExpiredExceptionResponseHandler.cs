/*
 * Turns a SessionExpiredException into a JSON body with HTTP 401 for requests that pass the
 * ValidateRequiresAjaxResponse check, and marks the exception handled. The body comes from the
 * injected PortalCmsSessionExpireHelper through the virtual HandleSessionExpired, so subclasses
 * can change the payload. Other exceptions and requests are left untouched.
 */
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Controllers.Extensions;
using QuaraNo.Cms.ErrorHandling;
using QuaraNo.Cms.Portal.Controllers;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms.Portal.Common.ExceptionHandling
{
    public class PortalCmsAjaxSessionExpiredExceptionResponseHandler : CmsExceptionHandlerResponseBase
    {
        public readonly PortalCmsSessionExpireHelper CmsSessionExpireHelper;

        public PortalCmsAjaxSessionExpiredExceptionResponseHandler(PortalCmsSessionExpireHelper portalCmsSessionExpireHelper)
        {
            CmsSessionExpireHelper = portalCmsSessionExpireHelper;
        }

        public override void OnException(CmsRequestContext requestContext, Microsoft.AspNetCore.Mvc.Filters.ExceptionContext context)
        {

            if (context.ValidateRequiresAjaxResponse())
            {
                // Only this exception type matches; for any other, context.Result and
                // ExceptionHandled stay as they were.
                if (context?.Exception is SessionExpiredException)
                {
                    context.Result = new JsonResult(HandleSessionExpired(requestContext, context));
                    context.HttpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    // Setting ExceptionHandled stops MVC from rethrowing the exception once the
                    // filter returns.
                    context.ExceptionHandled = true;
                }
            }

        }

        public virtual VerboseResponseResult HandleSessionExpired(CmsRequestContext requestContext, Microsoft.AspNetCore.Mvc.Filters.ExceptionContext context)
        {
            return CmsSessionExpireHelper.HandleSessionExpired(requestContext, context.Exception);
        }
    }
}
