/*
 * Serves a site's public entry points: the home page, favicon, RSS feed, OpenSearch description
 * and two AJAX cookie-consent endpoints. Derived controllers inherit the routes and can override
 * any action, since all are virtual. Index picks a node in order: a SiteNode already in route
 * data, then the domain's default node, falling back to the login page when the site structure is
 * empty or no default node resolves. RSS and the service worker style of caching use the file name
 * as an ETag, so an unchanged feed costs only a 304.
 */
using QuaraNo.Cms.Cookies.AcceptCookie;
using System.IO;
using System.Security;
using System.Text;
using QuaraNo.Cms.Portal.Common.Rss;
using QuaraNo.Cms.Routing;
using QuaraNo.Cms.Portal.Common.Routing;
using QuaraNo.Common.IO;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Cookies;
using QuaraNo.Cms.Controllers;

using QuaraNo.Cms.Common;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using System;
using QuaraNo.Cms.Account;
using QuaraNo.Common.Validation;
using QuaraNo.Common.Caching;
using QuaraNo.Cms.Entities;
using QuaraNo.Common;
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Lucene;
using QuaraNo.Cms.Activities;
using System.Linq;
using Newtonsoft.Json;
using System.Linq.Expressions;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.Validation;

namespace QuaraNo.Cms.Portal.Controllers {
    public abstract class CmsHomeControllerBase : CmsControllerBase {

        public readonly ICmsAcceptCookieService CmsAcceptCookieService;

        public CmsHomeControllerBase(CmsRequestContext requestContext, ICmsAcceptCookieService cmsAcceptCookieService) : base(requestContext) {
            CmsAcceptCookieService = cmsAcceptCookieService;
        }

        /// <summary>
        /// Three routes map the bare root, the controller name and controller/action here, so all
        /// of them reach the same resolution logic.
        /// </summary>
        [Route("")]
        [Route("[controller]")]
        [Route("[controller]/[action]")]
        [CmsDefaultSiteNodeRouting]
        public virtual IActionResult Index() {
            // A node placed in route data under "routeNode" wins outright and skips every check
            // below.
            SiteNode routeNode = RouteData.Values["routeNode"] as SiteNode;
            if(routeNode != null) {
                return View(routeNode);
            }

            // A site with no nodes at all has nothing to show, so the visitor is sent to log in.
            if(RequestContext.SiteStructure().Count == 0) {
                return Redirect(Url.Action<LoginController>(c => c.Login()));
            }

            uint? indexNodeId = RequestContext.Domain.FkNodeDefault;
            // The assignment inside the condition reuses routeNode for the domain's default node;
            // an unset FkNodeDefault or an id not found in the structure both lead to login.
            if(indexNodeId == null || (routeNode = RequestContext.SiteStructure().NodeById(indexNodeId.Value)) == null) {
                return Redirect(Url.Action<LoginController>(c => c.Login()));
            }

            // Redirect and Link nodes are acted on only when Active; an inactive one falls through
            // and is rendered as a normal view.
            if(routeNode.ContentType == eNodeContentType.Redirect && routeNode.State == eNodeState.Active) {
                return RedirectToAction(routeNode);

            } else if(routeNode.ContentType == eNodeContentType.Link && routeNode.State == eNodeState.Active) {
                // For a Link node, the overridden node's Article is taken as the target URL and
                // wrapped in a RedirectNode so the view performs the jump.
                SiteNodeBase nodeLink = new ViewNodeModel(RequestContext).OverrideNode(routeNode);
                routeNode = new RedirectNode() {
                    Url = nodeLink.Article
                };
            }

            return View(routeNode);
        }

        [AuthorizationRequired(false)]
        [Route("favicon.ico")]
        public virtual IActionResult Favicon() {
            // A site owner without a FaviconPath, or no site owner at all, falls back to the
            // bundled icon under the web root.
            String faviconPath = RequestContext.SiteOwner()?.FaviconPath ?? "~/Asset/image/favicon.ico";
            FileInfo file = RequestContext.ApplicationInfo().WebRootPath.FileInfo(faviconPath);
            // FileMode.Open throws when the file is absent; the returned file result closes the
            // stream after sending it.
            FileStream fileStream = System.IO.File.Open(file.FullName, FileMode.Open, FileAccess.Read);
            return File(fileStream, "image/x-icon", "favicon.ico");
        }

        [AuthorizationRequired(false)]
        public virtual IActionResult RSS() {
            ICmsRssFeedService rssFeedService = RequestContext.GetService<ICmsRssFeedService>();
            // The service hands back the feed file, possibly building it first; a null or missing
            // file becomes a 404.
            FileInfo file = rssFeedService.GetOrCreate(RequestContext);
            if(file == null || !file.Exists) {
                throw new PageNotFoundException();
            }

            String eTag = Request.GetETag();
            // The feed file's name doubles as its ETag, so a client sending the same name gets 304
            // with no body; a new feed file name forces a full response.
            if(eTag != null && !String.IsNullOrEmpty(eTag) && eTag == file.Name) {
                HttpContext.Response.StatusCode = StatusCodes.Status304NotModified;
                return new EmptyResult();
            }

            ContentResult result = new ContentResult() {
                Content = System.IO.File.ReadAllText(file.FullName),
                ContentType = QuaraNo.Common.Mimetypes.Text.Xml + "; charset=utf-8"
            };
            // Sending the file name as ETag lets the next request hit the 304 branch above.
            HttpContext.Response.Headers.Append("ETag", file.Name);
            return result;
        }

        [AuthorizationRequired(false)]
        [Route("opensearch.xml")]
        public virtual IActionResult OpenSearch() {
            SiteOwnerModel owner = RequestContext.SiteOwner();
            // Without a configured search action there is nothing to describe, so the document is
            // reported as not found.
            if(String.IsNullOrEmpty(owner.SearchAction)) {
                throw new PageNotFoundException();
            }
            string action = Url.Canonical(this.RequestContext, owner.SearchAction);
            StringBuilder xml = new StringBuilder();
            // SecurityElement.Escape turns &, <, >, quotes and apostrophes into XML entities,
            // keeping owner names and the URL template well-formed; ShortName prefers
            // AlternateName over CompanyName.
            xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>")
                .Append("<OpenSearchDescription xmlns:moz=\"http://www.mozilla.org/2006/browser/search/\" xmlns=\"http://a9.com/-/spec/opensearch/1.1/\">")
                .AppendFormat("<ShortName>{0}</ShortName>", SecurityElement.Escape(owner.AlternateName ?? owner.CompanyName))
                .AppendFormat("<Description>Search {0}</Description>", SecurityElement.Escape(owner.CompanyName))
                .Append("<InputEncoding>UTF-8</InputEncoding>")
                .AppendFormat("<Url method=\"get\" type=\"text/html\" template=\"{0}\"/>", SecurityElement.Escape(action))
                .Append("</OpenSearchDescription>");
            return Content(xml.ToString(), QuaraNo.Common.Mimetypes.Text.Xml.Mimetype, Encoding.UTF8);
        }

        [AjaxRequest]
        [AuthorizationRequired(false)]
        public virtual JsonResult SetCookieAccepted() {
            // Success is reported unconditionally once the call returns; an exception from it
            // surfaces instead of a JSON result.
            this.SetCookieSettings();

            VerboseResponseResult result = CreateResponse();
            result.Succes = true;
            return Json(result);
        }

        [AjaxRequest]
        [AuthorizationRequired(false)]
        public virtual JsonResult SetCookiePrefs([FromBody]CookieSettingsModel model) {
            // The body is bound to CookieSettingsModel and passed on as-is; the reply is success
            // whenever this call completes.
            this.SetCookiePreferences(model);

            VerboseResponseResult result = CreateResponse();
            result.Succes = true;
            return Json(result);
        }
    }
}
