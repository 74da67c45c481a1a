using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Cookies.AcceptCookie;
using QuaraNo.Cms.Routing;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// The public site: start page, favicon, feeds, cookie consent, and the pages of the site
    /// nodes.
    /// </summary>
    public class CmsHomeController : CmsHomeControllerBase
    {
        public CmsHomeController(CmsRequestContext requestContext, ICmsAcceptCookieService cmsAcceptCookieService)
            : base(requestContext, cmsAcceptCookieService)
        {
        }

        /// <summary>
        /// A path that names a site node; the route constraint has put the node in
        /// RouteData.Values["routeNode"]. Tried after every other route.
        /// </summary>
        [Route("{*url:" + CmsSiteNodeRouteConstraint.ConstraintName + "}", Order = 1000)]
        public virtual IActionResult Index(string url)
        {
            return Index();
        }
    }
}
