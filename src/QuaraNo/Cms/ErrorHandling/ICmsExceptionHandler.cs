using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;

namespace QuaraNo.Cms.ErrorHandling
{
    /// <summary>
    /// Handles the exceptions of the application: MVC exceptions go through the handler chain,
    /// others end in HandleException (the exception-handler middleware).
    /// </summary>
    public interface ICmsExceptionHandler
    {
        ExceptionHandlerContainer ExceptionHandlerContainer { get; }

        /// <summary>
        /// Runs the handlers in order for an exception of an MVC action.
        /// </summary>
        void OnException(CmsRequestContext requestContext, ExceptionContext context);

        /// <summary>
        /// Answers an exception that reached the exception-handler middleware.
        /// </summary>
        Task HandleException(HttpContext context);
    }
}
