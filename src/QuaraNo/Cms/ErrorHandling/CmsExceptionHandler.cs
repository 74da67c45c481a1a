/*
 * Handles exceptions for CMS requests in two stages. OnException runs inside MVC filters: it logs
 * non-CMS exceptions and passes the context to each handler in ExceptionHandlerContainer until one
 * marks it handled. HandleException runs from the exception-handling middleware and writes a
 * status code with a short text or JSON reply.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.ErrorHandling
{
    public class CmsExceptionHandler : ICmsExceptionHandler
    {
        protected readonly ILogger Logger;

        public CmsExceptionHandler(ILogger<CmsExceptionHandler> logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Created with the handler and filled by callers; handlers run in the order Handlers
        /// yields them.
        /// </summary>
        public ExceptionHandlerContainer ExceptionHandlerContainer { get; } = new ExceptionHandlerContainer();

        public virtual void OnException(CmsRequestContext requestContext, ExceptionContext context)
        {
            // A null context or exception, or one already handled by an earlier filter, is left
            // alone, so nothing is logged twice.
            if (context?.Exception == null || context.ExceptionHandled)
            {
                return;
            }

            // CmsExceptionBase exceptions are not logged here, only other exception types with the
            // request path.
            if (context.Exception is not CmsExceptionBase)
            {
                Logger?.LogError(context.Exception, "{Path}: {Message}", context.HttpContext?.Request?.Path, context.Exception.Message);
            }

            foreach (var handler in ExceptionHandlerContainer.Handlers)
            {
                // Checked before each call, so the first handler that sets ExceptionHandled stops
                // all later ones.
                if (context.ExceptionHandled)
                {
                    break;
                }

                handler.OnException(requestContext, context);
            }
        }

        /// <summary>
        /// Last resort for an exception that no page could answer: its status with a short text,
        /// or JSON for script calls.
        /// </summary>
        public virtual async Task HandleException(HttpContext context)
        {
            // Reads the error the middleware stored; when there is none, the reply is a 500 with
            // the generic message.
            var exception = context.Features.Get<IExceptionHandlerFeature>()?.Error;
            if (exception != null && exception is not CmsExceptionBase)
            {
                Logger?.LogError(exception, "Unhandled exception for {Path}", context.Request.Path);
            }

            // CmsExceptionBase supplies its own status; any other exception becomes 500.
            var statusCode = (exception as CmsExceptionBase)?.StatusCode ?? StatusCodes.Status500InternalServerError;
            // A 404 here would make the exception middleware rethrow, so it is answered as 400.
            context.Response.StatusCode = statusCode == StatusCodes.Status404NotFound ? StatusCodes.Status400BadRequest : statusCode;
            // Only a CmsExceptionBase message is sent to the client; other exceptions show a fixed
            // text and keep their details in the log.
            var message = exception is CmsExceptionBase ? exception.Message : "An error occurred";

            // Uses JSON when the request is an XMLHttpRequest or its Accept header contains
            // application/json (an ordinal, case-sensitive match); otherwise the reply is plain
            // text.
            if (context.Request.Headers["X-Requested-With"] == "XMLHttpRequest" || context.Request.Headers.Accept.ToString().Contains("application/json"))
            {
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(new VerboseResponseResult() { Succes = false, Error = message }));
                return;
            }

            context.Response.ContentType = "text/plain; charset=utf-8";
            await context.Response.WriteAsync(message);
        }
    }
}
