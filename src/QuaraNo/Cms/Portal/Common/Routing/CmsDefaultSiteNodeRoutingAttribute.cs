/*
 * Action constraint and authorization filter: an action is selected only when the default site
 * node route matches the incoming route values. Authorization checks against the current domain's
 * authorization id when the domain has one.
 */
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Controllers.Attributes;
using QuaraNo.Cms.Portal.Common.Nodes;

namespace QuaraNo.Cms.Portal.Common.Routing
{
    public class CmsDefaultSiteNodeRoutingAttribute : CmsAuthorizationActionFilterAttribute, IActionConstraint
    {
        public CmsDefaultSiteNodeRoutingAttribute() : base() {
            this.Order = 0;
        }

        /// <summary>
        /// The route is resolved from the request's service provider. The router and route key are
        /// passed as null, so only the HttpContext and the route values decide the match.
        /// </summary>
        public bool Accept(ActionConstraintContext context) {
            var serviceProvider = context.RouteContext.HttpContext.RequestServices;
            var requestContext = serviceProvider.GetService<CmsRequestContext>();
            var route = serviceProvider.GetService<ICmsSiteDefaultNodeRoute>();

		
            return route.Match(	
                context.RouteContext.HttpContext,
				null,null,
				context.RouteContext.RouteData.Values,
			RouteDirection.IncomingRequest);
        }

        /// <summary>
        /// A missing domain, or a domain without an authorization id, falls back to the base check.
        /// </summary>
        public override AuthorizationValidation IsAuthorized(CmsRequestContext requestContext) {
            var fkAuthorization = requestContext.Domain?.FkAuthorization;
            if (fkAuthorization.HasValue) {
                return IsAuthorized(requestContext, fkAuthorization.Value);
            }
            return base.IsAuthorized(requestContext);
        }
    }
}
