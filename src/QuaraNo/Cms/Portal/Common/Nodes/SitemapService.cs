/*
 * Produces sitemap data from the site structure in two forms: entries added to a
 * SiteDescriptionModel through the method registered with the endpoint helper, and a per-domain
 * sitemaps.org XML string. Both forms walk each root node with RecursiveGetNodesWithCallback,
 * which decides which nodes count and reports each one with a flag computed by
 * RequiresAuthorization. The XML path runs under a per-domain lock. It stores finished strings in
 * a cached dictionary keyed by domain id, whose cache lists node, media and domain modification
 * dates as dependencies and can be cleared with ForceUpdate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.EndPoints;
using QuaraNo.Cms.Nodes;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.Threading;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    public static class SitemapNodeAuthorizationExtensions
    {
        /// <summary>
        /// Climbs from the node through its parents and returns true at the first sign of
        /// protection: an authorization on the domain, a role or access id on the node, or an
        /// access id on the dynamic node's profile for this domain. A root node with none of these
        /// yields false. For example, a node whose grandparent has AuthorizationRole set returns
        /// true on the third level checked.
        /// </summary>
        public static bool RequiresAuthorization(this QuaraNo.Cms.Nodes.SiteNode node, QuaraNo.Cms.Common.IDomainEntity domain)
        {

            if (domain.FkAuthorization > 0) return true;
            if (node.AuthorizationRole.HasValue) return true;


            uint? authorizationAccess;
            if ((authorizationAccess = node.FkAuthorizationAccess).HasValue) return true;

            DynamicNode dyNode;
            if ((dyNode = node as DynamicNode) != null)
            {
                //find profile for this
                var profile = dyNode.FindProfile(domain);

                if (profile != null && (authorizationAccess = profile.FkAuthorizationAccess).HasValue) return true;
            }



            if (node.Parent == null) return false;

            return node.Parent.RequiresAuthorization(domain);
        }

        /// <summary>
        /// Prefers the profile bound to this domain's id, then a profile with no domain. Returns
        /// null when neither exists or when Profiles is null or empty.
        /// </summary>
        public static NodeProfileModel FindProfile(this DynamicNode node, IDomainEntity domain)
        {
            if (node.Profiles != null && node.Profiles.Count > 0)
            {
                var ret = node.Profiles.FirstOrDefault(p => p.FkDomain == domain.Id);
                if (ret != null) return ret;

                ret = node.Profiles.FirstOrDefault(p => p.FkDomain.HasValue == false);
                if (ret != null) return ret;
            }

            return null;
        }
    }

    public class SitemapService : ICacheControl, ICmsInstantiateOnStartup
    {
        public delegate void OnNodeFoundDelegate(QuaraNo.Cms.Nodes.SiteNode node, IDomainEntity domain, bool authorizationRequired);



        public readonly ILock<DomainEntity, uint> DomainEntityLock;

        public readonly ICmsEndpointHelper EndpointHelper;


        public SitemapService(ILock<DomainEntity, uint> domainEntityLock, ICmsEndpointHelper endpointHelper)
        {
            // The cached value is a dictionary from domain id to finished sitemap XML. MethodCall
            // only creates it empty, and GetOrCreateSitemap fills entries on demand.
            _cacheSitemaps = new CacheMethodOutput<ConcurrentDictionary<uint, string>>()
            {
                Dependencies = new List<iEntityField>()
                    {
                        NodeFields.DateModified,
                        MediaFields.DateModified,
                        DomainFields.DateModified
                    },
                MethodCall = () => new ConcurrentDictionary<uint, string>()
            };

            DomainEntityLock = domainEntityLock;
            EndpointHelper = endpointHelper;


            // Hands AddFromSiteStructure to the endpoint helper, so constructing the service is
            // enough to register it for building site descriptions.
            EndpointHelper
                .Register(AddFromSiteStructure);
        }



        /// <summary>
        /// Covers every domain in the domain cache and each of its root nodes, reusing one
        /// EntityHelper for all article lookups.
        /// </summary>
        public virtual void AddFromSiteStructure(SiteDescriptionModel description, CmsRequestContext requestContext, Microsoft.AspNetCore.Mvc.IUrlHelper Url)
        {
            var domains = requestContext.DomainCache();
            var siteStructure = requestContext.SiteStructure();


            using (EntityHelper entityHelper = EntityHelper.Create())
            {

                foreach (var domain in domains)
                {
                    foreach (var rootNode in siteStructure.GetRootNodes(domain))
                    {
                        AddFromSiteStructureRootNode(entityHelper, domain, description, Url, rootNode);
                    }
                }

            }
        }

        public virtual void AddFromSiteStructureRootNode(EntityHelper entityHelper, DomainEntity domain, SiteDescriptionModel description, Microsoft.AspNetCore.Mvc.IUrlHelper Url, SiteNode node)
        {
            RecursiveGetNodesWithCallback(entityHelper, domain, node, (sitenodeFound, nodeDomain, requiresAuthorization) =>
            {
                // Unlike the XML sitemap, this includes protected nodes and flags them with a
                // non-null Authorization. The title falls back to TitleMenu when Title is null.
                description.Urls.Add(new SiteDescriptionUrlModel
                {
                    Title = sitenodeFound.Title ?? sitenodeFound.TitleMenu,
                    Url = Url.Action(sitenodeFound),
                    Source = SiteDescriptionUrlSource.Node,
                    FkNode = sitenodeFound.Id,
                    FkDomain = nodeDomain.Id,
                    Authorization = (requiresAuthorization ? new SiteDescriptionAuthorizationModel() : null)
                });
            });


        }


        protected virtual CacheMethodOutput<ConcurrentDictionary<uint, string>> _cacheSitemaps { get; }

        public virtual void ForceUpdate()
        {
            _cacheSitemaps.ForceUpdate();
        }

        /// <summary>
        /// Runs the lookup inside the domain's lock so work for the same domain id is serialised.
        /// The method returns null if the lock callback does not run.
        /// </summary>
        public virtual string GetOrCreateFromCache(CmsRequestContext requestContext)
        {
            var domainId = requestContext.Domain.Id;


            string sitemap = null;
            DomainEntityLock.DefaultWaitForLock(domainId, (cancellation) =>
            {
                sitemap = GetOrCreateSitemap(requestContext);
            });

            return sitemap;
        }

        public virtual string GetOrCreateSitemap(CmsRequestContext requestContext)
        {
            // The dictionary is keyed by domain id only, so XML built with the first request's
            // DomainDns serves every DNS entry of that domain until the cache is renewed.
            return _cacheSitemaps.GetObject().GetOrAdd(requestContext.Domain.Id, (uid) =>
            {
                return CreateSitemap(requestContext, requestContext.Domain, requestContext.DomainDns);
            });

        }

        public virtual string CreateSitemap(CmsRequestContext requestContext, IDomainEntity domain, IDomainDnsEntity domainDns)
        {
            var urlHelper = requestContext.UrlHelper();

            System.Text.StringBuilder builder = new System.Text.StringBuilder();



            using (EntityHelper entityHelper = EntityHelper.Create())
            {


                // The XML declaration and the urlset element with its namespace come first, and
                // RecursiveAddNodes appends url elements before the closing tag.
                builder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n")
                    .Append("<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">");

                // One id set is shared across all root nodes, so a node reached twice throws
                // instead of being listed twice.
                HashSet<uint> nodeHashSet = new HashSet<uint>();
                foreach (var rootNode in requestContext.SiteStructure().GetRootNodes(domain))
                {
                    RecursiveAddNodes(requestContext, entityHelper, urlHelper, domain, domainDns, rootNode, builder, nodeHashSet);
                }

                builder.Append("</urlset>");

                return builder.ToString();
            }
        }

        /// <summary>
        /// Visits a node and then, unless it is a leaf, its children depth-first. A null node or
        /// one not valid for the domain is skipped together with its whole subtree. Filesystem,
        /// dynamic-content and category nodes are reported only when indexable and published. Nodes
        /// of other types, or unindexed ones, are not reported, but their children are still
        /// walked.
        /// </summary>
        public virtual void RecursiveGetNodesWithCallback(EntityHelper entityHelper, IDomainEntity domain, SiteNode node, OnNodeFoundDelegate callback)
        {
            if (node == null) return;

            if (node.IsValidForDomain(domain) == false) return;

            var authorizationRequired = node.RequiresAuthorization(domain);

            bool isLeaf = false;

            DynamicNode dynamicNode = node as DynamicNode;

            if (node.ContentType.HasValue && node.AllowIndexing)
            {
                switch (node.ContentType.Value)
                {
                    case eNodeContentType.Filesystem:
                    case eNodeContentType.DynamicContent:
                    case eNodeContentType.Category:
                        if (node.State == eNodeState.Publish)
                        {
                            callback?.Invoke(node, domain, authorizationRequired);
                        }
                        break;
                    case eNodeContentType.Robots:
                        // A Robots node is never reported, and its children are never visited.
                        isLeaf = true;
                        break;

                }
            }

            // A dynamic node with a ListNode counts as a list, and its children are not walked;
            // the node itself may already have been reported above. When it is indexable and
            // published, its articles are fetched with Paging, 1 and 50. Each article is reported
            // with the list node's authorization flag, without its own state or indexing being
            // checked here.
            if (isLeaf || (dynamicNode != null && dynamicNode.ListNode != null))
            {
                isLeaf = true;

                //load down the dynamic node
                if (dynamicNode != null && dynamicNode.AllowIndexing && dynamicNode.State == eNodeState.Publish)
                {
                    var articles = QuaraNo.Cms.Nodes.ViewNodeModel.FindArticleNodes(entityHelper, dynamicNode, ListArticleSelection.Paging, 1, 50);

                    foreach (DynamicNode article in articles)
                    {
                        callback?.Invoke(article, domain, authorizationRequired);
                    }
                }
            }
            else if (node.Children.IsEmpty() == false)
            {
                foreach (var child in node.Children)
                {
                    RecursiveGetNodesWithCallback(entityHelper, domain, child, callback);
                }
            }
        }

        /// <summary>
        /// Writes one url element per reported node. The id is recorded before the authorization
        /// check, so protected nodes are left out of the XML but still count as seen.
        /// </summary>
        public virtual void RecursiveAddNodes(CmsRequestContext requestContext, EntityHelper entityHelper, Microsoft.AspNetCore.Mvc.IUrlHelper urlHelper, IDomainEntity domain, IDomainDnsEntity domainDns, SiteNode node, System.Text.StringBuilder builder, HashSet<uint> idCheck)
        {
            RecursiveGetNodesWithCallback(entityHelper, domain, node, (currentNode, currentDomain, currentAuthorizationRequired) =>
            {
                if (idCheck.Contains(currentNode.Id!.Value)) throw new Exception($"Node {node.Id} was already added");
                idCheck.Add(currentNode.Id!.Value);


                if (currentAuthorizationRequired) return;

                // The domain's default node gets the site root as its canonical URL instead of its
                // own path.
                string absoluteUrl = currentNode.Id == currentDomain.FkNodeDefault ? urlHelper.Canonical(requestContext, domainDns, "~/") : urlHelper.Canonical(requestContext, domainDns, currentNode);


                System.Text.StringBuilder innerBuilder = new System.Text.StringBuilder();
                innerBuilder.Append(SimpleXmlTagGenerator.Create("loc", absoluteUrl));

                if (currentNode.ModifiedOn.HasValue)
                {
                    // Only the date part is written; the lastmod element is omitted when
                    // ModifiedOn is null.
                    innerBuilder.Append(SimpleXmlTagGenerator.Create("lastmod", currentNode.ModifiedOn.Value.ToString("yyyy-MM-dd")));
                }

                // changefreq is weekly for every node.
                innerBuilder.Append(SimpleXmlTagGenerator.Create("changefreq", SitemapChangeFrequency.weekly.ToString()));

                builder.Append(SimpleXmlTagGenerator.Create("url", innerBuilder.ToString(), true, true));
            });


        }
    }
}
