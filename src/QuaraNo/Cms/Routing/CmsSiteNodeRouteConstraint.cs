using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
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

            var siteNodeRoute = httpContext.RequestServices.GetService<ICmsSiteNodeRoute>();

            return siteNodeRoute != null && siteNodeRoute.Match(httpContext, route, routeKey, values, routeDirection);
        }
    }
}
