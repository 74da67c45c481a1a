using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Portal.Common.Nodes;

namespace QuaraNo.Cms.Routing
{
    /// <summary>
    /// Route constraint "cmsSiteNode": the path names a site node of the request's domain. The
    /// node lookup (ICmsSiteNodeRoute) puts the node in the route values as "routeNode".
    /// </summary>
    public class CmsSiteNodeRouteConstraint : IRouteConstraint
    {
        public const string ConstraintName = "cmsSiteNode";

        public bool Match(HttpContext httpContext, IRouter route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection)
        {
            if (routeDirection != RouteDirection.IncomingRequest || httpContext == null)
            {
                return false;
            }

            // Without a domain there are no site nodes (e.g. before the setup).
            var services = httpContext.RequestServices;
            if (services.GetService<CmsRequestContext>()?.Domain == null)
            {
                return false;
            }

            var siteNodeRoute = services.GetService<ICmsSiteNodeRoute>();
            if (siteNodeRoute == null)
            {
                return false;
            }

            try
            {
                return siteNodeRoute.Match(httpContext, route, routeKey, values, routeDirection);
            }
            catch (Exception ex)
            {
                // A failing lookup must not fail the routes the request may match otherwise.
                services.GetService<ILogger<CmsSiteNodeRouteConstraint>>()?.LogError(ex, "Site node lookup failed for {Path}", httpContext.Request.Path);
                return false;
            }
        }
    }
}
