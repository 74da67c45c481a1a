/*
 * Turns CMS site nodes into rendered views or redirects for derived controllers. DefaultNode tries
 * the domain's default node, then sends a logged-in session to the portal path, and finally falls
 * back to the login view. A SiteNode goes through View(SiteNode) into View(ViewNodeModel), which
 * checks authorization, applies culture and session rules from the node's profile, picks the view
 * path and layout, stores the layout on the shared view helper and renders. GetRouteValuesFromUri
 * matches a URI path against the route named "default_route", using RouteData cached by the router
 * when the controller has none.
 */
using System;
using System.Linq;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Routing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Template;
using QuaraNo.Common.Formatting;
using QuaraNo.Common.IO;
using QuaraNo.Common.Threading;
using QuaraNo.Common.Validation;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Requests;

namespace QuaraNo.Cms.Portal.Controllers
{
	public abstract class CmsControllerBase : CmsRequestContextControllerBase
	{
		public CmsControllerBase(CmsRequestContext requestContext)
			: base(requestContext)
		{
			RequestContext = requestContext;
		}

		/// <summary>
		/// Read again from the request context on every access.
		/// </summary>
		protected virtual ICmsViewHelperDefaults DefaultViews => RequestContext.CmsDefaultViews();

		protected virtual IActionResult DefaultNode()
		{
			SiteNode node = null;
			var defaultViews = RequestContext.CmsDefaultViews();
			var structure = RequestContext.SiteStructure();

			// An empty site structure skips the default-node lookup entirely.
			if(structure.Count > 0)
			{
				if(RequestContext.Domain.FkNodeDefault is uint fkNodeDefault)
				{
					if ((node = structure.NodeById(fkNodeDefault)) != null)
					{
						// REDIRECT content uses the node's URL or action and controller; any other
						// content type is rendered through View(node).
						if(node.ContentType == eNodeContentType.REDIRECT)
						{
							return RedirectToAction(node);
						}

						return View(node);
					}
				}
			}

			//redirect to portal when logged in without a node
			if (RequestContext.HasSession() && RequestContext.Account != null)
			{
				// Needs both an open session and an account; a session without an account falls
				// through to the login view.
				return Redirect(defaultViews.DefaultPortalPath);
			}

			//use default login path
			return View(defaultViews.LoginViewOverride ?? defaultViews.LoginView);
		}

		/// <summary>
		/// A non-empty node.Url takes precedence; only without it is an action/controller pair
		/// used.
		/// </summary>
		protected virtual IActionResult RedirectToAction(SiteNode node)
		{
			if (!string.IsNullOrEmpty(node.Url))
			{
				return Redirect(node.Url);
			}

			return RedirectToAction(node.Action, node.Controller);
		}

		protected virtual IActionResult Redirect(SiteNode node)
		{
			// A URL matching the UriProtocol pattern is used verbatim; anything else is turned
			// into a URL by Url.Action.
			if (UriProtocol.IsMatch(node.Url))
			{
				return new RedirectResult(node.Url);
			}

			return new RedirectResult(Url.Action(node));
		}

		/// <summary>
		/// A null node becomes a not-found error and a RedirectNode is never rendered; everything
		/// else is wrapped in a view model.
		/// </summary>
		protected virtual IActionResult View(SiteNode node)
		{
			if (node == null)
			{
				throw new PageNotFoundException();
			}

			if (node is RedirectNode)
			{
				return Redirect(node);
			}

			return View(node.GetViewNodeModel(RequestContext));
		}

		protected virtual IActionResult View(ViewNodeModel viewNode)
		{
			string nodePath = null;
			NodeViewEntity rendering = null;
			var node = viewNode.Node;
			if (node == null)
			{
				throw new PageNotFoundException();
			}

			// This check comes before the authorization check, so redirect nodes are followed
			// without IsAuthorized being consulted here.
			if (node is RedirectNode)
			{
				return Redirect(node);
			}

			if (!node.IsAuthorized(RequestContext))
			{
				throw new NotAuthorizedException();
			}

			//redirect to a different node. For instance if you need to post a form.
			if (node.ContentType == eNodeContentType.LOCALIZATION && node.State == eNodeState.MODIFIED)
			{
				// For this state Article holds the redirect target; an empty one throws a general
				// Exception instead of rendering.
				if(string.IsNullOrEmpty(viewNode.Article))
				{
					throw new Exception("Invalid redirect");
				}

				return Redirect(viewNode.Article); //redirect to another location
			}

			// The node's own culture is set first; a culture from the profile further down
			// replaces it.
			if (node.Culture.HasValue)
			{
				RequestContext.SetCulture(node.Culture.Value);
			}

			// The profile may be null; every profile-driven step below is guarded for that.
			var nCfg = node.FindAndValidateProfileRecursively(RequestContext);

			//Set our defaults
			var defaultView = RequestContext.CmsDefaultViews().DefaultNodeView;
			var layout = viewNode.Layout;

			if (nCfg != null)
			{
				if(
						nCfg.ForceSession == true 
						&& !RequestContext.HasSession()
					)
				{
					// A session is created only when the profile demands one and none exists yet.
					RequestContext.Session.SetSession();
				}
			}

			if (nCfg != null)
			{
				if(nCfg.FkCulture != null)
				{
					var culture = RequestContext.GetCulture(nCfg);
					if(culture != null)
					{
						if(culture.LanguageCode != null)
						{
							RequestContext.SetCulture(culture.LanguageCode.Value);
						}
					}
				}
			}

			/*
			 Find and validate view
			 */
			var viewFound = false;
			// View precedence: the view model's own path, then the profile's view, then
			// DefaultNodeView. For example, with no model view and a profile view path "A", "A" is
			// rendered.
			if (viewNode.View.Exists())
			{
				if (!string.IsNullOrEmpty(nodePath = viewNode.View.ViewPath))
				{
					defaultView = nodePath;
					viewFound = true;
				}
			}

			// The profile view is consulted only when the model supplied no usable path.
			if (!viewFound && nCfg != null)
			{
				if(nCfg.FkView != null)
				{
					if((rendering = RequestContext.GetView(nCfg)) != null)
					{
						if(!string.IsNullOrEmpty(nodePath = rendering.ViewPath))
						{
							defaultView = nodePath;
						}
					}
				}
			}

			/* Find and validate layout */
			if (nCfg != null)
			{
				// A profile layout replaces viewNode.Layout only when the profile has an id, a
				// layout key and a non-empty layout path.
				if (nCfg.Id != null)
				{
					//check layout
					if (nCfg.FkLayout != null)
					{
						if((rendering = RequestContext.GetLayout(nCfg)) != null)
						{
							if (!string.IsNullOrEmpty(nodePath = rendering.ViewPath))
							{
								layout = nodePath;
							}
						}
					}
				}
			}

			var helper = RequestContext.ViewHelper;
			
			// The layout goes to the shared view helper, not to the view call itself.
			helper.Layout = layout;

			// Renders the chosen path with the view node model as its model.
			return View(defaultView, viewNode);
		}

		/// <summary>
		/// Get a fake RouteData for each generation, we save cpu and memory this way. After invalidating the cache for the router the routes are cleared.
		/// </summary>
		/// <returns></returns>
		[NonAction]
		protected virtual RouteData GetRouteDataFromCache()
		{
			var router = RequestContext.GetService<CmsCachedIRouter>();

			// Only Routers is filled; the RouteData carries no route values.
			return new RouteData
			{
				Routers =
				{
					router.Router
				}
			};
		}

		/// <summary>
		/// Normally taken from http context. But for re-routing we cannot guarantee we have this information since the redirection page could be cached.
		/// </summary>
		/// <returns></returns>
		[NonAction]
		protected virtual RouteValueDictionary GetRouteValuesFromUri(Uri uri)
		{
			RouteValueDictionary values = new RouteValueDictionary();
			// Falls back to the cached router when the controller has no RouteData of its own.
			RouteData routeData = RouteData ?? GetRouteDataFromCache();

			// Only the route named "default_route" is used; without it the lookup throws.
			Route defaultRoute = routeData.Routers.OfType<Route>().FirstOrDefault(p => p.Name == "default_route");
			if(defaultRoute is null)
			{
				throw new NullReferenceException("Route missing");
			}

			RouteTemplate routeTemplate = defaultRoute.ParsedTemplate;
			// The matcher fills values with the route's defaults for segments the path leaves out.
			TemplateMatcher matcher = new TemplateMatcher(routeTemplate, defaultRoute.Defaults);
			// Only the path is matched; host and query string are ignored, and a non-matching path
			// returns null instead of an empty dictionary.
			var path = uri.LocalPath;
			if (!matcher.TryMatch(path, values))
			{
				return null;
			}

			return values;
		}
	}
}
