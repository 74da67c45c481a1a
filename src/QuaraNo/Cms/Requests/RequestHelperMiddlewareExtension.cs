using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Session;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Requests
{
    public static class RequestHelperMiddlewareExtension
    {
        public const string ContentSecurityPolicyHeader = "Content-Security-Policy";
        public const string IncompatiblePath = "/CmsError/Incompatible";

        /// <summary>
        /// Sets up the request's CmsRequestContext: the domain from the host name, the session
        /// from its cookie, the culture of the session (or domain), and the
        /// Content-Security-Policy header of the response.
        /// </summary>
        public static IApplicationBuilder UseRequestHelperMiddleware(this IApplicationBuilder app)
        {
            return app.Use(async (httpContext, next) =>
            {
                var services = httpContext.RequestServices;
                // A re-executed request (error page) keeps what the first pass set up.
                if (services.GetService<CmsRequestContext>() is RequestHelper requestContext && requestContext.Session == null)
                {
                    var domainRequest = services.GetService<IDomainRequestService>()?.GetDomain(httpContext);
                    requestContext.DetectDomainRefresh(domainRequest);
                    requestContext.Session = new CmsEntitySession(requestContext, httpContext);
                    SetCulture(requestContext);

                    // A domain that blocks incompatible browsers answers them with the Incompatible
                    // page (static files, served before this, still load).
                    if (requestContext.Domain?.BlockIncompatible == true && IsIncompatibleBrowser(httpContext.Request))
                    {
                        httpContext.Request.Path = IncompatiblePath;
                    }

                    httpContext.Response.OnStarting(() =>
                    {
                        WriteContentSecurityPolicy(requestContext, httpContext);
                        return System.Threading.Tasks.Task.CompletedTask;
                    });
                }

                await next(httpContext);
            });
        }

        /// <summary>
        /// Internet Explorer lacks what the client scripts use.
        /// </summary>
        private static bool IsIncompatibleBrowser(HttpRequest request)
        {
            var userAgent = request.Headers.UserAgent.ToString();
            return userAgent.Contains("MSIE") || userAgent.Contains("Trident/");
        }

        /// <summary>
        /// The culture of the session, else of the domain; none leaves it to the browser and the
        /// default.
        /// </summary>
        private static void SetCulture(RequestHelper requestContext)
        {
            var fkCulture = requestContext.Session?.FkSessionCulture ?? requestContext.Domain?.FkCulture;
            if (fkCulture == null)
            {
                return;
            }

            var culture = requestContext.GetService<EntityCollectionCache<CultureEntity>>()?.Collection?.FirstOrDefault(c => c.Id == fkCulture);
            if (string.IsNullOrEmpty(culture?.Culture))
            {
                return;
            }

            try
            {
                requestContext.SetCulture(CultureInfo.GetCultureInfo(culture.Culture));
            }
            catch (CultureNotFoundException)
            {
            }
        }

        /// <summary>
        /// The application's policy plus this request's, unless the domain switched CSP off.
        /// </summary>
        private static void WriteContentSecurityPolicy(CmsRequestContext requestContext, HttpContext httpContext)
        {
            if (requestContext.Domain?.CSPEnabled == false || httpContext.Response.Headers.ContainsKey(ContentSecurityPolicyHeader))
            {
                return;
            }

            var applicationPolicy = requestContext.GetService<CmsApplicationInfo>()?.ContentSecurityPolicy;
            var requestPolicy = requestContext.Storage<CSP.ContentSecurityPolicyContainer>();
            var policy = applicationPolicy?.Merge(requestPolicy) ?? requestPolicy;
            var value = policy?.ToHeaderValue();
            if (!string.IsNullOrEmpty(value))
            {
                httpContext.Response.Headers[ContentSecurityPolicyHeader] = value;
            }
        }
    }
}
