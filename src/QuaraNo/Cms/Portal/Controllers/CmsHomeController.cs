using System.Text;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Cookies.AcceptCookie;
using QuaraNo.Cms.Portal.Common.Nodes;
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
        /// The domain's sitemap, for a domain that has it enabled.
        /// </summary>
        [AuthorizationRequired(false)]
        [Route("sitemap.xml")]
        public virtual IActionResult Sitemap()
        {
            if (RequestContext.Domain?.EnableSitemap != true)
                throw new PageNotFoundException();

            var sitemap = RequestContext.GetService<SitemapService>().GetOrCreateFromCache(RequestContext);
            return Content(sitemap, QuaraNo.Common.Mimetypes.Text.Xml.Mimetype, Encoding.UTF8);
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
