/*
 * Picks an error response from the declared return type of the failing controller action.
 * EmptyResult and FileResult actions get an empty ContentResult with the mapped status code.
 * JsonResult actions get a VerboseResponseResult carrying the exception message. A missing
 * exception, a non-controller action or any other return type leaves the exception unhandled for
 * other handlers.
 */
using System.Reflection;

using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.ErrorHandling;

namespace QuaraNo.Cms.Portal.Common.ExceptionHandling
{
  public class PortalCmsResponseTypeHandler : CmsExceptionHandlerResponseBase
  {
    #region Methods

    public override void OnException(CmsRequestContext requestContext, ExceptionContext context)
    {
      var exception = context.Exception;

      if (exception is null)
      {
        return;
      }

      if (context.ActionDescriptor is not ControllerActionDescriptor descriptor)
      {
        return;
      }

      MethodInfo methodInfo = descriptor.MethodInfo;

      if (methodInfo is null)
      {
        return;
      }

      var returnType = methodInfo.ReturnType;

      if (returnType is null)
      {
        return;
      }

      var statusCode = GetStatusCode(exception);

      // The type comparison is exact, so an action declared as IActionResult, ActionResult or
      // Task<JsonResult> matches none of these branches.
      if (returnType == typeof(EmptyResult))
      {

        context.HttpContext.Response.StatusCode = statusCode;
        context.Result = new ContentResult();

        context.ExceptionHandled = true;
      }
      else if (returnType == typeof(FileResult))
      {
        context.HttpContext.Response.StatusCode = statusCode;
        context.Result = new ContentResult();

        context.ExceptionHandled = true;
      }
      else if (returnType == typeof(JsonResult))
      {
        VerboseResponseResult verboseResult = new VerboseResponseResult()
        {
          Error = exception.Message,
          Succes = false
        };

        context.Result = new JsonResult(verboseResult);
        context.HttpContext.Response.StatusCode = statusCode;
        context.ExceptionHandled = true;
      }
    }
    #endregion Methods
  }
}
