using System;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Signals.Models;

namespace QuaraNo.Cms.Signals
{
    public static class SseControllerExtensions
    {
        /// <summary>
        /// Answers the request with an event stream and runs the callback on the request thread;
        /// every result it hands to its argument goes out as one event. An exception goes to the
        /// exception callback and, while the client is there, out as a message with State Error.
        /// </summary>
        public static IActionResult HandleWithSseMessages(this ControllerBase controller, CancellationToken cancellation, string id, Action<Action<CmsClientTaskResult>> callback, Action<Exception> exception)
        {
            var httpContext = controller.HttpContext;
            var response = httpContext.Response;
            var service = httpContext.RequestServices?.GetService<SignalHandlerService>();
            var source = service?.Register(id, cancellation) ?? CancellationTokenSource.CreateLinkedTokenSource(cancellation);
            var token = source.Token;
            try
            {
                SseWriter.Start(response);
                callback?.Invoke(result =>
                {
                    token.ThrowIfCancellationRequested();
                    SseWriter.Write(response, result, token);
                });
            }
            catch (Exception ex) when (token.IsCancellationRequested)
            {
                // The client went away; there is nobody to answer.
            }
            catch (Exception ex)
            {
                exception?.Invoke(ex);
                try
                {
                    SseWriter.Write(response, new CmsClientTaskResult() { Succes = false, State = CmsClientTaskState.Error.ToString(), Error = ex.Message }, token);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                service?.Unregister(id);
                source.Dispose();
            }
            return new EmptyResult();
        }
    }
}
