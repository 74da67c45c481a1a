using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Media;
using QuaraNo.Cms.Nodes;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The site structure, the cached domain, culture, view and authorization rows, and the
    /// site owner of the request's domain.
    /// </summary>
    public static class CmsRequestContextNodesExtensions
    {
        private static List<T> Cached<T>(CmsRequestContext requestContext)
            where T : EntityBase, new()
        {
            return requestContext.GetService<EntityCollectionCache<T>>()?.Collection?.ToList() ?? new List<T>();
        }

        public static List<DomainEntity> DomainCache(this CmsRequestContext requestContext) => Cached<DomainEntity>(requestContext);

        public static List<DomainDnsEntity> DomainDnsCache(this CmsRequestContext requestContext) => Cached<DomainDnsEntity>(requestContext);

        public static List<CultureEntity> CultureCache(this CmsRequestContext requestContext) => Cached<CultureEntity>(requestContext);

        public static List<NodeViewEntity> NodeViewCache(this CmsRequestContext requestContext) => Cached<NodeViewEntity>(requestContext);

        public static List<AuthorizationEntity> AuthorizationCache(this CmsRequestContext requestContext) => Cached<AuthorizationEntity>(requestContext);

        /// <summary>
        /// The authorizations of one domain.
        /// </summary>
        public static List<AuthorizationEntity> DomainAuthorizationEntityCache(this CmsRequestContext requestContext, uint fkDomain)
        {
            return requestContext.AuthorizationCache().Where(a => a.FkDomain == fkDomain).ToList();
        }

        /// <summary>
        /// The cached site structure.
        /// </summary>
        public static NodeContainer SiteStructure(this CmsRequestContext requestContext)
        {
            return requestContext.Storage(() => requestContext.GetService<SiteStructureHelper>().Container());
        }

        /// <summary>
        /// The site owner of the request's domain; empty when the domain has none.
        /// </summary>
        public static SiteOwnerModel SiteOwner(this CmsRequestContext requestContext)
        {
            return requestContext.Storage(() =>
            {
                var id = requestContext.Domain?.Id;
                var json = id == null ? null : requestContext.DomainCache().FirstOrDefault(d => d.Id == id)?.SiteOwnerJson;

                return SiteOwnerModel.FromJson(json) ?? new SiteOwnerModel();
            });
        }

        public static MediaHelper MediaHelper(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<MediaHelper>();
        }

        /// <summary>
        /// The culture a node profile sets, or null.
        /// </summary>
        public static CultureEntity GetCulture(this CmsRequestContext requestContext, NodeProfileModel profile)
        {
            return profile?.FkCulture is uint id ? requestContext.CultureCache().FirstOrDefault(c => c.Id == id) : null;
        }

        /// <summary>
        /// The view a node profile sets, or null.
        /// </summary>
        public static NodeViewEntity GetView(this CmsRequestContext requestContext, NodeProfileModel profile)
        {
            return profile?.FkView is uint id ? requestContext.NodeViewCache().FirstOrDefault(v => v.Id == id) : null;
        }

        /// <summary>
        /// The layout a node profile sets, or null.
        /// </summary>
        public static NodeViewEntity GetLayout(this CmsRequestContext requestContext, NodeProfileModel profile)
        {
            return profile?.FkLayout is uint id ? requestContext.NodeViewCache().FirstOrDefault(v => v.Id == id) : null;
        }

        /// <summary>
        /// Whether the signed-in account holds the authorization.
        /// </summary>
        internal static bool IsAuthorizedFor(this CmsRequestContext requestContext, uint fkAuthorization)
        {
            return requestContext.Account != null && requestContext.AuthorizationContext().HasAuthorization(fkAuthorization);
        }
    }
}
