using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.CSP;
using QuaraNo.Cms.Culture;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Requests;
using QuaraNo.Cms.Resources;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The core services and settings of a request context.
    /// </summary>
    public static class CmsRequestContextCoreExtensions
    {
        public static CmsViewHelper ViewHelper(this CmsRequestContext requestContext)
        {
            return requestContext.ViewHelper;
        }

        public static ICmsViewHelperDefaults CmsDefaultViews(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<ICmsViewHelperDefaults>() ?? requestContext.GetService<CmsDefaultViews>();
        }

        public static CmsSettingsHelper Settings(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<CmsSettingsHelper>();
        }

        public static CmsApplicationInfo ApplicationInfo(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<CmsApplicationInfo>();
        }

        public static CultureHelper Culture(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<CultureHelper>();
        }

        /// <summary>
        /// The largest request body in bytes.
        /// </summary>
        public static long MaxRequestSize(this CmsRequestContext requestContext)
        {
            return requestContext.Settings()?.MaxRequestSize ?? 1073741824L;
        }

        /// <summary>
        /// A URL helper for this request; outside a request one for the context's domain.
        /// </summary>
        public static IUrlHelper UrlHelper(this CmsRequestContext requestContext)
        {
            var stored = requestContext.Storage<IUrlHelper>();
            if (stored != null)
            {
                return stored;
            }

            var factory = requestContext.GetService<IUrlHelperFactory>();
            var httpContext = (requestContext as CmsOnlineRequestContext)?.HttpContext;
            if (httpContext == null)
            {
                httpContext = new DefaultHttpContext() { RequestServices = requestContext.Services };
                httpContext.Request.Scheme = "https";
                httpContext.Request.Host = new HostString(requestContext.DomainDns?.Dns ?? "localhost");
                // With an endpoint the link generator of endpoint routing makes the URLs.
                httpContext.SetEndpoint(new Endpoint(null, EndpointMetadataCollection.Empty, "local"));
            }

            var actionContext = new ActionContext(httpContext, httpContext.GetRouteData() ?? new RouteData(), new ActionDescriptor());
            var urlHelper = factory.GetUrlHelper(actionContext);
            // Before routing (no endpoint yet) the helper is not kept: it could not make action URLs.
            if (httpContext.GetEndpoint() != null)
            {
                requestContext.Storage(urlHelper);
            }

            return urlHelper;
        }

        #region Culture

        private class RequestCulture
        {
            public CultureInfo Culture { get; set; }
        }

        /// <summary>
        /// Sets the culture of this request (not of the session).
        /// </summary>
        public static void SetCulture(this CmsRequestContext requestContext, CultureInfo culture)
        {
            if (culture == null)
            {
                return;
            }

            requestContext.Storage(() => new RequestCulture()).Culture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
        }

        public static void SetCulture(this CmsRequestContext requestContext, AvailableCultures culture)
        {
            requestContext.SetCulture(CultureHelper.ToCultureInfo(culture));
        }

        /// <summary>
        /// The culture set for this request, or null.
        /// </summary>
        public static CultureInfo GetCulture(this CmsRequestContext requestContext)
        {
            return requestContext.Storage<RequestCulture>()?.Culture;
        }

        #endregion

        #region Messages

        public static IStringLocalizer<T> StringLocalizer<T>(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<IStringLocalizer<T>>();
        }

        /// <summary>
        /// The text of a CmsMessages key in the request culture; the key itself when unknown.
        /// </summary>
        public static string CmsMessages(this CmsRequestContext requestContext, string key)
        {
            var localizer = requestContext.StringLocalizer<CmsMessages>();
            var text = localizer?[key];

            return text == null || text.ResourceNotFound ? key : text.Value;
        }

        #endregion

        /// <summary>
        /// The policy of this request; it is added to the application's policy in the header.
        /// </summary>
        public static ContentSecurityPolicyContainer ContentSecurityPolicy(this CmsRequestContext requestContext)
        {
            return requestContext.Storage(() => new ContentSecurityPolicyContainer());
        }

        /// <summary>
        /// Whether the view exists (compiled or as a file); null when it cannot be checked.
        /// </summary>
        public static bool? ValidateViewExists(this CmsRequestContext requestContext, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var viewEngine = requestContext.GetService<IRazorViewEngine>();
            if (viewEngine == null)
            {
                return null;
            }

            return viewEngine.GetView(null, path, false).Success;
        }

        /// <summary>
        /// The error view of the request's domain, or null.
        /// </summary>
        public static string GetErrorViewPath(this CmsRequestContext requestContext)
        {
            var view = requestContext.Domain?.ErrorView;

            return string.IsNullOrEmpty(view) ? null : view;
        }

        /// <summary>
        /// How the request's host name matched the domains.
        /// </summary>
        public static CmsRequestedDomainResult ValidateRequest(this CmsRequestContext requestContext)
        {
            var domainRequest = (requestContext as RequestHelper)?.DomainRequest;

            return new CmsRequestedDomainResult()
            {
                FkDomain = requestContext.Domain?.Id,
                FkDomainDns = requestContext.DomainDns?.Id,
                Dns = requestContext.DomainDns?.Dns,
                RequestedHostname = domainRequest?.RequestedHostname,
                Match = domainRequest?.Match ?? false
            };
        }

        /// <summary>
        /// An element id unique within this request (e.g. uid_3f2a9c1b1), for elements the page's
        /// script looks up.
        /// </summary>
        public static string UniqueClientId(this CmsRequestContext requestContext, string prefix = "uid")
        {
            var counter = requestContext.Storage(() => new UniqueClientIdCounter());
            lock (counter)
            {
                counter.Value++;
                return prefix + "_" + counter.Token + counter.Value;
            }
        }

        /// <summary>
        /// The token keeps ids of forms loaded by other requests into the same page apart.
        /// </summary>
        private class UniqueClientIdCounter
        {
            public readonly string Token = Guid.NewGuid().ToString("N").Substring(0, 8);
            public int Value;
        }

        /// <summary>
        /// The layout of the request's domain (its default layout view), when that view exists.
        /// </summary>
        public static void SetViewHelperLayoutByDomain(this CmsRequestContext requestContext)
        {
            var fkLayout = requestContext.Domain?.FkLayoutDefault;
            if (fkLayout == null)
            {
                return;
            }

            var layout = requestContext.GetService<EntityCollectionCache<NodeViewEntity>>()?.Collection?
                .FirstOrDefault(v => v.Id == fkLayout && v.ViewType == eNodeViewType.Layout);
            if (layout != null && !string.IsNullOrEmpty(layout.ViewPath) && requestContext.ValidateViewExists(layout.ViewPath) == true)
            {
                requestContext.ViewHelper.Layout = layout.ViewPath;
            }
        }
    }
}
