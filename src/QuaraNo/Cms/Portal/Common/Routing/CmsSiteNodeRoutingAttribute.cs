/*
 * Same constraint and authorization as the default-node attribute, but the match goes through
 * ICmsSiteNodeRoute, so the action is selected only when that route accepts the incoming route
 * values.
 */
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Controllers.Attributes;
using QuaraNo.Cms.Portal.Common.Nodes;

namespace QuaraNo.Cms.Portal.Common.Routing
{
    public class CmsSiteNodeRoutingAttribute : CmsAuthorizationActionFilterAttribute, IActionConstraint
    {

        public CmsSiteNodeRoutingAttribute() : base() {
            this.Order = 0;
        }

        public bool Accept(ActionConstraintContext context) {
            var serviceProvider = context.RouteContext.HttpContext.RequestServices;
            var route = serviceProvider.GetService<ICmsSiteNodeRoute>();
            return route.Match(
                context.RouteContext.HttpContext,
                null,null,
                context.RouteContext.RouteData.Values, 
                RouteDirection.IncomingRequest
                );
        }

        /// <summary>
        /// Uses the domain's authorization id when present; a null domain or id falls back to the
        /// base check.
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
