/*
 * Routes an incoming request to the default node of the request's domain. A node reached this way
 * is stored in the route values under RouteMatchNode. Action and Redirect nodes are replaced by
 * activated RedirectNode objects, and the Redirect target comes from ICmsRedirectNodeCache first.
 * If the domain has no resolvable default node, only the root path "/" still matches, as a
 * redirect to the default portal path. Any other path returns false.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System;
using QuaraNo.Cms;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Routing;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    public class CmsSiteDefaultNodeRoute : CmsSiteNodeRoute, ICmsSiteDefaultNodeRoute
    {
        public readonly ICmsRedirectNodeCache RedirectNodeCache;

        public CmsSiteDefaultNodeRoute
        (
            CmsSettingsHelper cmsSettingsHelper,
            SiteStructureHelper siteStructureHelper,
            ICmsRedirectNodeCache redirectNodeCache,
            EntityCollectionCache<NodeViewEntity> nodeViewEntities
        ) : base(cmsSettingsHelper, nodeViewEntities, siteStructureHelper)
        {
            RedirectNodeCache = redirectNodeCache;
        }

        public override System.Boolean Match(HttpContext httpContext, IRouter route, System.String routeKey, RouteValueDictionary values, RouteDirection routeDirection)
        {
            if (routeDirection != RouteDirection.IncomingRequest)
            {
                return false;
            }

            // Computed early, but only used when no default node resolves. For example, "/" gives
            // true and "/news" gives false.
            System.Boolean empty = httpContext.Request.Path == "/";

            CmsRequestContext requestContext = GetRequestContext(httpContext);

            SiteNode node = null;

            if (requestContext.Domain?.FkNodeDefault != null)
            {
                // The assignment inside the condition keeps node null when the id is not found, so
                // control falls through to the root-path fallback.
                if ((node = FindNode(requestContext, requestContext.Domain.FkNodeDefault.Value)) != null)
                {
                    switch (node.ContentType)
                    {
                        case Entities.eNodeContentType.Action:
                            {
                                // Action nodes redirect straight to their own Url and do not
                                // consult the redirect cache.
                                values.Add(RouteMatchNode, node = new RedirectNode
                                {
                                    State = Entities.eNodeState.Activated,

                                    Url = node.Url
                                });
                            }; break;
                        case Entities.eNodeContentType.Redirect:
                            {
                                // GetUrl returns null when the cache has no entry for this node,
                                // and node.Url is used instead.
                                values.Add(RouteMatchNode, node = new RedirectNode
                                {
                                    State = Entities.eNodeState.Activated,

                                    Url = RedirectNodeCache.GetUrl(requestContext, node) ?? node.Url
                                });
                            }; break;
                        // Every other content type is passed through unchanged.
                        default:
                            values.Add(RouteMatchNode, node); break;
                    }

                    // Returns true for any resolved default node, whatever its type, so the root
                    // fallback is skipped.
                    return true;
                }
            }

            if (empty)
            {
                // values.Add throws on a duplicate key, so RouteMatchNode must not already be
                // present.
                values.Add(RouteMatchNode, node = new RedirectNode
                {
                    State = Entities.eNodeState.Activated,

                    Url = requestContext.CmsDefaultViews().DefaultPortalPath
                });
            }

            // A non-root path with no default node gives false here.
            return node != null;
        }
    }
}
