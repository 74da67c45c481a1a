/*
 * Builds an in-memory tree of site nodes, with each node's profiles and list row, and serves it
 * from a cache. The cache rebuilds when the DateModified fields of nodes, profiles or lists
 * change, or when ForceUpdate runs. Container returns the cached tree, while FetchCurrent rebuilds
 * it through a given EntityHelper, so a check inside a transaction sees that transaction's rows.
 * GetDomainMatchingNode picks among url matches by the request's domain.
 * ValidateUniquePathForDomain combines a fresh structure with DomainsOf to report url clashes:
 * first exact-url clashes per domain, then prefix overlap anywhere in the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Common.Caching;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// Loads the site structure from the database and keeps it cached until nodes, profiles or
    /// list settings change (or CmsEvents.NodeUpdate is raised).
    /// </summary>
    public class SiteStructureHelper : ICacheControl
    {
        /// <summary>
        /// Shared by Container and ForceUpdate; the cache calls MethodCall to rebuild and uses the
        /// listed DateModified fields as its dependencies.
        /// </summary>
        protected readonly CacheMethodOutput<NodeContainer> _cache;

        public SiteStructureHelper(CmsEvents cmsEvents)
        {
            _cache = new CacheMethodOutput<NodeContainer>
            {
                Dependencies = new List<iEntityField>
                {
                    NodeFields.DateModified,
                    NodeProfileFields.DateModified,
                    NodeListFields.DateModified,
                },
                MethodCall = () =>
                {
                    // The cached rebuild opens its own helper and disposes it, whereas callers of
                    // FetchCurrent pass in a helper they own.
                    using var entityHelper = EntityHelper.Create();
                    return FetchCurrent(entityHelper);
                }
            };

            // With a null CmsEvents no event hook is made, and refreshes come only from the field
            // dependencies or a direct ForceUpdate call.
            if (cmsEvents != null) cmsEvents.OnNodeUpdate += ForceUpdate;
        }

        public virtual void ForceUpdate()
        {
            _cache.ForceUpdate();
        }

        /// <summary>
        /// The cached structure.
        /// </summary>
        public virtual NodeContainer Container()
        {
            return _cache.GetObject();
        }

        /// <summary>
        /// The structure as the helper's connection (and transaction) sees it now, uncached.
        /// </summary>
        public virtual NodeContainer FetchCurrent(EntityHelper entityHelper)
        {
            var entities = entityHelper.FetchCollection<NodeEntity>(new Query(NodeFields.Table));

            // Profiles without an FkNode are dropped, and the rest are grouped per node in Id
            // order; e.g. profiles 7, 3 and 5 of node 2 become [3, 5, 7].
            var profiles = entityHelper.FetchCollection<NodeProfileEntity>(new Query(NodeProfileFields.Table))
                .Where(p => p.FkNode.HasValue)
                .GroupBy(p => p.FkNode.Value)
                .ToDictionary(g => g.Key, g => g.OrderBy(p => p.Id).Select(ToProfileModel).ToList());

            // Only the first list row per node, in fetch order, is kept; further rows for the same
            // node are ignored.
            var lists = entityHelper.FetchCollection<NodeListEntity>(new Query(NodeListFields.Table))
                .Where(l => l.FkNode.HasValue)
                .GroupBy(l => l.FkNode.Value)
                .ToDictionary(g => g.Key, g => g.First());

            // parents records each node's PkId; NodeContainer receives it only as a lookup
            // function and links the tree itself.
            var parents = new Dictionary<SiteNode, uint?>();
            var nodes = new List<SiteNode>();

            foreach (var entity in entities)
            {
                // A node with no profiles or no list row gets null here; CreateNode turns missing
                // profiles into an empty list, while ListNode stays null.
                var node = CreateNode(entity, profiles.GetValueOrDefault(entity.Id), lists.GetValueOrDefault(entity.Id));
                parents[node] = entity.PkId;
                nodes.Add(node);
            }

            return new NodeContainer(nodes, n => parents.GetValueOrDefault(n));
        }

        protected virtual SiteNode CreateNode(NodeEntity entity, List<NodeProfileModel> profiles, NodeListEntity list)
        {
            return new DynamicNode
            {
                Id = entity.Id,
                Url = entity.Url,
                Title = entity.Title ?? entity.TitleMenu ?? entity.Label,
                TitleMenu = entity.TitleMenu ?? entity.Title ?? entity.Label,
                Icon = entity.Icon ?? 0,
                Prio = entity.Prio,
                State = entity.State,
                ContentType = entity.ContentType,
                Culture = entity.Culture,
                ModifiedOn = entity.DateModified,
                AllowIndexing = entity.DontAllowIndexing != true,
                FkView = entity.FkView,
                FkDomain = entity.FkDomain,
                Profiles = profiles ?? new List<NodeProfileModel>(),
                ListNode = list,
            };
        }

        protected static NodeProfileModel ToProfileModel(NodeProfileEntity p)
        {
            return new NodeProfileModel
            {
                Id = p.Id,
                FkNode = p.FkNode,
                Description = p.Description,
                FkAuthorizationAccess = p.FkAuthorizationAccess,
                FkDomain = p.FkDomain,
                FkDomainDns = p.FkDomainDns,
                FkLayout = p.FkLayout,
                FkView = p.FkView,
                FkCulture = p.FkCulture,
                HttpsRequired = p.HttpsRequired,
                AccountRequired = p.AccountRequired,
                ForceSession = p.ForceSession,
            };
        }

        /// <summary>
        /// Of nodes found by url, the one that belongs to the request's domain.
        /// </summary>
        public virtual NodeEntity GetDomainMatchingNode(CmsRequestContext requestContext, IEnumerable<NodeEntity> nodes)
        {
            var domain = requestContext.Domain;
            if (nodes == null || domain == null) return null;

            var container = Container();

            // A node bound to the request's domain wins. Otherwise the first node with no domain
            // is taken, unless its PkId points to a cached node whose IsValidForDomain returns
            // false. A null PkId, or one missing from the cache, counts as valid.
            return nodes.FirstOrDefault(n => n.FkDomain == domain.Id)
                ?? nodes.FirstOrDefault(n => n.FkDomain == null
                    && (n.PkId is not uint pkId || container.NodeById(pkId)?.IsValidForDomain(domain) != false));
        }

        /// <summary>
        /// Whether the url of a node is free on its domain. Domains are those the node's branch
        /// names; a branch that names none counts for every domain.
        /// </summary>
        public virtual eNodesTreeConflictType ValidateUniquePathForDomain(EntityHelper entityHelper, NodeEntity nodeEntity)
        {
            // Slashes at both ends are ignored, so "/news/" and "news" compare equal; an empty or
            // null url never conflicts.
            var url = nodeEntity.Url?.Trim('/');
            if (string.IsNullOrEmpty(url)) return eNodesTreeConflictType.None;

            // Read through the caller's helper rather than the cache, so rows the caller has
            // changed in its transaction are seen.
            var structure = FetchCurrent(entityHelper);
            var domains = DomainsOf(entityHelper, structure, nodeEntity);

            var sameUrl = entityHelper.FetchCollection<NodeEntity>(NodeFields.Url == url & NodeFields.Id != nodeEntity.Id);
            var samePathOtherDomain = false;

            foreach (var other in sameUrl)
            {
                var otherDomains = DomainsOf(entityHelper, structure, other);
                // An empty domain list counts for every domain, so domains {1} and {2} do not
                // clash, but {1} and {} do, as do {1,2} and {2}.
                if (domains.Count == 0 || otherDomains.Count == 0 || domains.Intersect(otherDomains).Any())
                    return eNodesTreeConflictType.DomainConflictPath;

                samePathOtherDomain = true;
            }

            // Reached only when every other node with this url sits on other domains; this result
            // is returned before any prefix check.
            if (samePathOtherDomain) return eNodesTreeConflictType.DomainPathSame;

            // Prefix checks span all nodes regardless of domain and ignore case; e.g. url "news"
            // clashes with a node "News/archive" below it, and url "a/b" clashes with an existing
            // node "a".
            var prefix = url + "/";
            foreach (var other in structure.FindAllNodes().Where(n => n.Id != nodeEntity.Id && n.Url != null))
            {
                var otherUrl = other.Url.Trim('/');
                if (otherUrl.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return eNodesTreeConflictType.TreePathConflictNode;
                if (url.StartsWith(otherUrl + "/", StringComparison.OrdinalIgnoreCase))
                    return eNodesTreeConflictType.TreePathConflictChildPath;
            }

            return eNodesTreeConflictType.None;
        }

        /// <summary>
        /// A node's own FkDomain comes first. If it has none, the branch domains of the stored node
        /// are used, and failing that those of the node under its PkId. An empty list means the
        /// node counts for every domain.
        /// </summary>
        protected virtual List<uint> DomainsOf(EntityHelper entityHelper, NodeContainer structure, NodeEntity entity)
        {
            if (entity.FkDomain.HasValue) return new List<uint> { entity.FkDomain.Value };

            if (entity.IsExisting && structure.NodeById(entity.Id) is SiteNode node)
                return node.BranchDomains();

            // A node that is not yet in the structure takes the branch domains of the node its
            // PkId names.
            if (entity.PkId is uint pkId && structure.NodeById(pkId) is SiteNode parent)
                return parent.BranchDomains();

            return new List<uint>();
        }
    }
}
