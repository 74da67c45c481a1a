/*
 * Portal node that carries the attributes read from a controller action and requires its
 * authorization attribute to allow access before the base check runs.
 */
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Controllers.Attributes;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal
{
    public class PortalSiteNode : StaticSiteNode
    {
        public bool HideFromPortalNavigation { get; set; }
        public CmsPageGroup? NavigationGrouping { get; set; }
        public string TabGroup { get; set; }
        public AuthorizationRequiredAttribute AuthorizationAttribute { get; set; }
        public PortalNodeAttribute PortalNodeAttribute { get; set; }

        public override bool IsAuthorized(CmsRequestContext requestContext)
        {
            // A node with no AuthorizationAttribute gets null here, which is not Allowed, so it is
            // never authorized. The base check runs only after the attribute allows access.
            if (AuthorizationAttribute?.IsAuthorized(requestContext) != EnumAccessAllowed.Allowed) return false;

            return base.IsAuthorized(requestContext);
        }
    }
}
