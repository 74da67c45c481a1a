using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using QuaraNo.Cms;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Routing;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    public class CmsSiteNodeRoute : ICmsSiteNodeRoute
    {
        public readonly CmsSettingsHelper CmsSettingsHelper;

        public readonly EntityCollectionCache<NodeViewEntity> NodeViewEntities;

        public readonly SiteStructureHelper SiteStructureHelper;

        /// <summary>
        /// Key under which the matched SiteNode is stored in the route values for later handlers.
        /// </summary>
        public const System.String RouteMatchNode = "routeNode";

        public CmsSiteNodeRoute(CmsSettingsHelper cmsSettingsHelper, EntityCollectionCache<NodeViewEntity> nodeViewEntities, SiteStructureHelper siteStructureHelper)
        {
            CmsSettingsHelper = cmsSettingsHelper;

            SiteStructureHelper = siteStructureHelper;

            NodeViewEntities = nodeViewEntities;
        }

        /// <summary>
        /// Find a node based on its url based on the node tree path, the evaluated results are cached
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="relativePath"></param>
        /// <returns></returns>
        public virtual SiteNode FindNode(CmsRequestContext requestContext, System.String relativePath)
        {
            return requestContext.SiteStructure().FindByUrl(requestContext.Domain, relativePath).FirstOrDefault();
        }

        /// <summary>
        /// Find an activated url list node by its url
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="entityHelper"></param>
        /// <param name="domain"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public virtual SiteNode FindNodeInList(CmsRequestContext requestContext, EntityHelper entityHelper, IDomainEntity domain, System.String url)
        {
            Query query = new Query()
                .SetTable(NodeFields.Table)
                .AddCondition(NodeFields.ContentType == eNodeContentType.UrlList)
                .AddCondition(NodeFields.Url == url)
                .AddCondition(NodeFields.State == eNodeState.Activated);

            var nodes = entityHelper.FetchCollection<NodeEntity>(query);

            // Several list nodes can share a URL across domains; the helper picks the one for the
            // current request's domain.
            var node = SiteStructureHelper.GetDomainMatchingNode(requestContext, nodes);

            if (node != null && node.Exists())
            {
                // A matched node whose stored URL differs from the requested one is sent to its
                // stored URL instead of being rendered here.
                if (node.Url != url)
                {
                    return new RedirectNode
                    {
                        Url = "~/" + node.Url
                    };
                }

                return new TempArticleNode(node, requestContext.SiteStructure().NodeById(node.PkId.Value));
            }

            return null;
        }

        /// <summary>
        /// Find a node by one of its redirect urls, the most recently created redirect is used
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="entityHelper"></param>
        /// <param name="domainEntity"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public virtual SiteNode FindRedirect(CmsRequestContext requestContext, EntityHelper entityHelper, IDomainEntity domainEntity, System.String url)
        {
            SiteNode siteNode = null;

            // Matches the redirect URL with or without a leading slash, and takes the most
            // recently created redirect when several match.
            NodeEntity node = entityHelper.FetchEntity<NodeEntity>(new Query(NodeFields.Table)
                .AddJoin(NodeFields.Relations.Redirects)
                .AddCondition(NodesRedirectFields.Url == url | NodesRedirectFields.Url == "/" + url)
                .AddCondition(ForceDomainNodes ? NodeFields.FkDomain == domainEntity.Id : NodeFields.Id != null)
                .AddOrder(NodesRedirectFields.DateCreated, OrderByDirection.Descending));

            if (node.Exists() && node.Exists())
            {
                if (node.State == eNodeState.Activated)
                {
                    switch (node.ContentType)
                    {
                        // These content types have no target to redirect to, so the method returns
                        // null for them.
                        case Entities.eNodeContentType.AdminLink: break;
                        case Entities.eNodeContentType.Windlist: break;
                        case Entities.eNodeContentType.Child: break;
                        case Entities.eNodeContentType.Alias: break;
                        case Entities.eNodeContentType.Reference: break;

                        case Entities.eNodeContentType.Redirect:
                            {
                                siteNode = new RedirectNode
                                {
                                    Url = node.Article
                                };
                            }; break;

                        case Entities.eNodeContentType.Hyperlink:
                            {
                                // Falls back to the article field when a hyperlink node has no
                                // URL.
                                siteNode = new RedirectNode
                                {
                                    Url = node.Url ?? node.Article
                                };
                            }; break;

                        case Entities.eNodeContentType.Action:
                            {
                                NodeViewEntity action = NodeViewEntities.Collection.FirstOrDefault(n => n.Id == node.FkActionUrl);

                                if (action != null)
                                {
                                    siteNode = new RedirectNode
                                    {
                                        Url = action.ViewPath
                                    };
                                }
                                else
                                {
                                    // A missing action view is treated as not found instead of
                                    // falling through to other routes.
                                    throw new PageNotFoundException();
                                }
                            }; break;

                        case Entities.eNodeContentType.Node:
                        case Entities.eNodeContentType.UrlList:
                        case Entities.eNodeContentType.Article:
                        case Entities.eNodeContentType.Url:
                            {
                                // Content nodes are sent to their canonical tree URL, prefixed
                                // with ~/ to make it app-relative.
                                siteNode = new RedirectNode
                                {
                                    Url = "~/" + node.Url
                                };
                            }; break;
                    }
                }
            }

            return siteNode;
        }

        /// <summary>
        /// Find a node based on its node id
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="fkNode"></param>
        /// <returns></returns>
        public virtual SiteNode FindNode(CmsRequestContext requestContext, System.UInt32 fkNode)
        {
            return requestContext.SiteStructure().NodeById(fkNode);
        }

        /// <summary>
        /// Force content nodes to be related to the domain, node are part of the website structure
        /// </summary>
        public virtual System.Boolean ForceDomainNodes
        {
            get
            {
                return CmsSettingsHelper.ForceDomainNodes;
            }
        }

        /// <summary>
        /// Get the request context
        /// </summary>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public virtual CmsRequestContext GetRequestContext(HttpContext httpContext)
        {
            return httpContext.RequestServices.GetService<CmsRequestContext>();
        }

        /// <summary>
        /// Find the node, return one out of these ;
        /// - Sitenode - Url, Redirection, Hyperlink, Alias, Reference, ...
        /// - Content, Article, Category
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public virtual SiteNode Find(CmsRequestContext requestContext, IDomainEntity domain, System.String url)
        {
            //! Global::Search for a matching node
            //! Each currently live node is cached in the site structure. Redirects is a seperate table
            SiteNode node = FindNode(requestContext, url);

            // Nodes that exist in the structure but are not activated fall through to the list and
            // redirect lookups.
            if (node != null && node.State == Entities.eNodeState.Activated)
            {
                // The path lookup can return a node whose canonical URL differs, for example
                // "news" resolving to a node stored as "news/latest"; the request is then
                // redirected to "~/news/latest".
                if (node.Url != url)
                {
                    //! Redirect to the first node that here was a link to
                    return new RedirectNode
                    {
                        Url = "~/" + node.Url
                    };
                }

                return node;
            }

            // The database is queried only after the cached site structure has no activated match;
            // list nodes are tried before stored redirects.
            using (EntityHelper helper = EntityHelper.Create())
            {
                //! Local::Search for node in windlist, option 2
                return FindNodeInList(requestContext, helper, requestContext.Domain, url)
                    ?? FindRedirect(requestContext, helper, requestContext.Domain, url);
            }
        }

        /// <summary>
        /// Match the route
        /// </summary>
        /// <param name="httpContext"></param>
        /// <param name="route"></param>
        /// <param name="routeKey"></param>
        /// <param name="values"></param>
        /// <param name="routeDirection"></param>
        /// <returns></returns>
        public virtual System.Boolean Match(HttpContext httpContext, IRouter route, System.String routeKey, RouteValueDictionary values, RouteDirection routeDirection)
        {
            if (routeDirection == RouteDirection.IncomingRequest)
            {
                if
                (
                    values["url"] is System.String url
                    && url.Length > 0
                )
                {
                    CmsRequestContext requestContext = GetRequestContext(httpContext);

                    // Without a request context service no lookup is attempted and the route does
                    // not match.
                    if (requestContext != null)
                    {
                        SiteNode node = Find(requestContext, requestContext.Domain, url);

                        if (node != null)
                        {
                            values.Add(RouteMatchNode, node);

                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
