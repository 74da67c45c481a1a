/*
 * Turns an exception into error-page state. It stores the status code, the exception and the
 * requested URL on the request's view helper, sets the response status, and marks the exception
 * handled. An exception that is already handled is left alone, so an earlier handler's result
 * stands.
 */
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc.Filters;

using QuaraNo.Cms.Common;
using QuaraNo.Cms.ErrorHandling;

namespace QuaraNo.Cms.Portal.Common.ExceptionHandling
{
  public class PortalCmsRequestExceptionErrorPageHandler : CmsExceptionHandlerResponseBase
  {
    public override void OnException(CmsRequestContext requestContext, ExceptionContext context)
    {
      if (context.ExceptionHandled)
      {
        return;
      }

      UseErrorPage(requestContext, context);

      context.ExceptionHandled = true;
    }

    public virtual void UseErrorPage(CmsRequestContext requestContext, ExceptionContext context)
    {
      // With no exception, a PageNotFoundException stands in, so the status code comes from that
      // type.
      System.Exception exception = context.Exception ?? new PageNotFoundException();
      CmsViewHelper viewHelper = requestContext.ViewHelper();

      viewHelper.StatusCode = GetStatusCode(exception);
      viewHelper.Exception = exception;
      viewHelper.RequestedUrl = UriHelper.GetDisplayUrl(context.HttpContext.Request);

      context.HttpContext.Response.StatusCode = viewHelper.StatusCode.Value;
    }
  }
}
