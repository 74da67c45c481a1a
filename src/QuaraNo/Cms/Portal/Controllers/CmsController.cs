/*
 * Serves the portal's entry pages and a few fixed diagnostic views. The constructor switches off
 * indexing, caching, tracking and social media on the shared view helper for every action of this
 * controller. Index and Portal both first ask ValidateRedirectPortalAction whether the request's
 * domain names a redirect-type portal action node, and follow that redirect when it does.
 * Otherwise Index sends the browser on to Portal, which renders a configured default view or the
 * built-in Portal page. TestViewData returns fixed and current dates as JSON.
 */
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Routing;
using QuaraNo.Common.Threading;
using QuaraNo.Common.Validation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Template;
using System;
using System.Linq;
using System.Runtime.Loader;
using QuaraNo.Cms.Cookies;
using QuaraNo.Cms.Cookies.AcceptCookie;
using QuaraNo.Common.Extensions;
using QuaraNo.Orm.Entities;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Requests;

namespace QuaraNo.Cms.Portal.Controllers
{
    public class CmsController : PortalControllerBase
    {
        public CmsController(CmsRequestContext requestContext)
            : base(requestContext)
        {
            // These flags live on the request's view helper, so they reach the layout and views
            // rendered by any action here, not just the constructor's caller.
            requestContext.ViewHelper.DisableIndexing = true;
            requestContext.ViewHelper.DisableCaching = true;
            requestContext.ViewHelper.DisableTracking = true;
            requestContext.ViewHelper.DisableSocialMedia = true;
        }
        /// <summary>
        /// Returns null whenever any link in the chain is missing: no domain, no portal action id,
        /// no cached node with that id, a node that is not REDIRECT, or an empty ViewPath; callers
        /// read null as "render normally".
        /// </summary>
        protected virtual IActionResult ValidateRedirectPortalAction()
        {
            var domain = RequestContext.Domain;
            if(domain != null)
            {
                if(domain.FkPortalAction is uint fkPortalAction)
                {
                    // Linear search of the cached node views by id; an id with no cached entry
                    // simply yields no redirect.
                    var portalAction = RequestContext.NodeViewCache().FirstOrDefault(n => n.Id == fkPortalAction);
                    if(portalAction != null)
                    {
                        if(portalAction.ViewType == eNodeViewType.REDIRECT)
                        {
                            var url = portalAction.ViewPath;
                            if (url != null && url.Length > 0)
                            {
                                // Url.Content resolves an app-relative "~/" path against the
                                // application base; other paths pass through.
                                return Redirect(Url.Content(url));
                            }
                        }
                    }
                }
            }
            
            return null;
        }
        public virtual IActionResult Index()
        {
            var result = ValidateRedirectPortalAction();
            if(result != null)
            {
                return result;
            }
            // Portal repeats the redirect check, so a domain redirect is applied whichever of the
            // two URLs is requested.
            return RedirectToAction("Portal");
        }
        public virtual IActionResult Portal()
        {
            var result = ValidateRedirectPortalAction();
            if (result != null)
            {
                return result;
            }

            var defaultView = RequestContext.CmsDefaultViews().DefaultPortalView;
            // A non-empty configured default portal view wins over the built-in Portal.cshtml.
            if (defaultView != null && !string.IsNullOrEmpty(defaultView))
            {
                return View(defaultView);
            }
            return View("~/Portal/Views/Cms/Portal.cshtml");
        }

        [PortalNodeAttribute(Name = "About", Order = 99, Icon = FancyButtonIcon.INFO, Group = CmsPageGroup.Advanced, Hide = true, Tabgroup = "Logging")]
        [AuthorizationRequired(CmsAuthorizationRoles.LOGGED_IN)]
        public virtual IActionResult About()
        {
            return View("~/Portal/Views/Cms/About.cshtml");
        }

        [AuthorizationRequired(roles: CmsAuthorizationRoles.LOGGED_IN)]
        public virtual IActionResult TestView()
        {
            return View("~/Portal/Views/Cms/TestView.cshtml");
        }

        [AjaxRequest]
        public virtual IActionResult TestViewData()
        {
            var responseJson = CreateResponse<TestViewModel>();

            // DateFirst and DateFirth hold the same date but differ in Kind (Unspecified versus
            // Local), and DateSecond is a different month, letting a client compare how each is
            // serialized.
            responseJson.Data = new TestViewModel
            {
                DateFirst = new DateTime(1954,4,17, 0, 0, 0),
                DateSecond = new DateTime(1954, 2, 17, 0, 0, 0, DateTimeKind.Local),
                DateFirth = new DateTime(1954, 4, 17, 0, 0, 0, DateTimeKind.Local),
                DateNow = DateTime.Now
            };

            responseJson.Succes = true;
            return this.Json(responseJson);
        }
    }

    /// <summary>
    /// Payload for TestViewData; every property is nullable so a client can also see how missing
    /// dates serialize.
    /// </summary>
    public class TestViewModel 
    {
        public DateTime? DateFirst { get; set; }
        public DateTime? DateSecond { get; set; }
        public DateTime? DateFirth { get; set; }

        public DateTime? DateNow { get; set; }
    }
}
