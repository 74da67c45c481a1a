/*
 * Renders a Razor view into a string outside the normal MVC result pipeline. It builds the
 * ActionContext, ViewContext, view data and temp data by hand around a view located by path, and
 * writes the output into a StringWriter. The synchronous RenderToString wraps the asynchronous
 * render.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Renders a view by its path with the services of the current scope; inside a request with
    /// its HTTP context, outside one with a context of its own.
    /// </summary>
    public class ViewRenderService : IViewRenderService
    {
        protected readonly IRazorViewEngine ViewEngine;
        protected readonly ITempDataProvider TempDataProvider;
        protected readonly IServiceProvider Services;
        protected readonly IHttpContextAccessor HttpContextAccessor;

        public ViewRenderService(IRazorViewEngine viewEngine, ITempDataProvider tempDataProvider, IServiceProvider services, IHttpContextAccessor httpContextAccessor)
        {
            ViewEngine = viewEngine;
            TempDataProvider = tempDataProvider;
            Services = services;
            HttpContextAccessor = httpContextAccessor;
        }

        public virtual string RenderToString(string view, object model = null)
        {
            // Blocks the calling thread until the asynchronous render has written the whole view.
            return RenderToStringAsync(view, model).GetAwaiter().GetResult();
        }

        public virtual async Task<string> RenderToStringAsync(string view, object model)
        {
            var httpContext = HttpContextAccessor?.HttpContext;
            // The current request's context is reused only when its RequestServices is the very
            // provider injected here. Otherwise, as in a separate scope with no request, a fresh
            // DefaultHttpContext carrying these services is used, so the view resolves its
            // services from this scope.
            if (httpContext == null || !ReferenceEquals(httpContext.RequestServices, Services))
            {
                httpContext = new DefaultHttpContext() { RequestServices = Services };
            }

            // Uses the request's route data when there is any, and an empty RouteData otherwise.
            var actionContext = new ActionContext(httpContext, httpContext.GetRouteData() ?? new RouteData(), new ActionDescriptor());
            // Not a main page: _ViewStart does not put the portal layout around mails and feeds.
            var viewResult = ViewEngine.GetView(null, view, false);
            // A view that cannot be found throws rather than rendering an empty string.
            if (!viewResult.Success)
            {
                throw new InvalidOperationException($"View {view} not found");
            }

            using (var writer = new StringWriter())
            {
                // The model is set directly on view data built with empty metadata and empty model
                // state.
                var viewData = new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary()) { Model = model };
                var viewContext = new ViewContext(actionContext, viewResult.View, viewData, new TempDataDictionary(httpContext, TempDataProvider), writer, new HtmlHelperOptions());
                await viewResult.View.RenderAsync(viewContext);

                // Everything the view wrote has been collected in the writer and is returned as
                // one string.
                return writer.ToString();
            }
        }
    }
}
