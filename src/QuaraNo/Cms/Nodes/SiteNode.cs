using System;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A node of the site structure: a page, a container, a link or a portal page. The tree is
    /// cached, so a node holds no article text (see ViewNodeModel).
    /// </summary>
    public class SiteNode
    {
        public uint? Id { get; set; }

        public string Url { get; set; }

        public string Title { get; set; }

        public string TitleMenu { get; set; }

        public int Icon { get; set; }

        public string Action { get; set; }

        public string Controller { get; set; }

        /// <summary>
        /// Not serialized: the tree is written from the root down through Children.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public SiteNode Parent { get; set; }

        public List<SiteNode> Children { get; set; }

        public uint? Prio { get; set; }

        public eNodeState? State { get; set; }

        public eNodeContentType? ContentType { get; set; }

        public AvailableCultures? Culture { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public bool AllowIndexing { get; set; } = true;

        /// <summary>
        /// The (first) role the node's page requires; a portal node checks it through its
        /// AuthorizationRequired attribute, the sitemap counts the node as protected.
        /// </summary>
        public CmsAuthorizationRoles? AuthorizationRole { get; set; }

        public uint? FkAuthorizationAccess { get; set; }

        /// <summary>
        /// The node's own view (node.fk_view), null when the profile decides.
        /// </summary>
        public uint? FkView { get; set; }

        /// <summary>
        /// The domain the node is bound to (node.fk_domain), if any.
        /// </summary>
        public uint? FkDomain { get; set; }

        public List<NodeProfileModel> Profiles { get; set; }

        /// <summary>
        /// Whether the request may open the node: the signed-in account must hold the
        /// authorization the node requires, if any.
        /// </summary>
        public virtual bool IsAuthorized(CmsRequestContext requestContext)
        {
            if (FkAuthorizationAccess.HasValue && !requestContext.IsAuthorizedFor(FkAuthorizationAccess.Value))
                return false;

            return true;
        }

        /// <summary>
        /// The root of this node's branch.
        /// </summary>
        public virtual SiteNode Root()
        {
            var node = this;
            while (node.Parent != null && !ReferenceEquals(node.Parent, node))
                node = node.Parent;
            return node;
        }

        /// <summary>
        /// The domains of the nearest node up the branch that names any: its bound domain and the
        /// domains of its profiles. Empty when no node of the branch names a domain.
        /// </summary>
        public virtual List<uint> BranchDomains()
        {
            for (var node = this; node != null; node = ReferenceEquals(node.Parent, node) ? null : node.Parent)
            {
                var list = new List<uint>();
                if (node.FkDomain.HasValue) list.Add(node.FkDomain.Value);
                if (node.Profiles != null)
                    list.AddRange(node.Profiles.Where(p => p.FkDomain.HasValue).Select(p => p.FkDomain.Value));

                if (list.Count > 0) return list.Distinct().ToList();
            }

            return new List<uint>();
        }

        /// <summary>
        /// A node belongs to the domain its branch names; a branch that names none is shared by
        /// every domain.
        /// </summary>
        public virtual bool IsValidForDomain(IDomainEntity domain)
        {
            if (domain == null) return false;

            var domains = BranchDomains();
            return domains.Count == 0 || domains.Contains(domain.Id);
        }

        /// <summary>
        /// The domain ids the node is valid for; 0 stands for every domain.
        /// </summary>
        public virtual List<uint> FindAllDomains()
        {
            var domains = BranchDomains();
            return domains.Count > 0 ? domains : new List<uint> { 0 };
        }

        /// <summary>
        /// The domain of the branch when it names exactly one.
        /// </summary>
        public virtual uint? FindSingleRootDomain()
        {
            var domains = BranchDomains();
            return domains.Count == 1 ? domains[0] : null;
        }

        /// <summary>
        /// The profile of the request's domain (and host name) on this node or the nearest parent
        /// that has one. Throws when the request may not use it.
        /// </summary>
        public virtual NodeProfileModel FindAndValidateProfileRecursively(CmsRequestContext requestContext)
        {
            for (var node = this; node != null; node = ReferenceEquals(node.Parent, node) ? null : node.Parent)
            {
                var profile = node.FindProfile(requestContext);
                if (profile == null) continue;

                if (profile.AccountRequired == true && requestContext.Account == null)
                    throw new NotAuthorizedException();

                if (profile.FkAuthorizationAccess.HasValue && !requestContext.IsAuthorizedFor(profile.FkAuthorizationAccess.Value))
                    throw new NotAuthorizedException();

                return profile;
            }

            return null;
        }

        /// <summary>
        /// The profile of this node for the request: one for the domain and host name first, then
        /// one for the domain, then one without a domain.
        /// </summary>
        public virtual NodeProfileModel FindProfile(CmsRequestContext requestContext)
        {
            if (Profiles == null || Profiles.Count == 0) return null;

            var domainId = requestContext.Domain?.Id;
            var dnsId = requestContext.DomainDns?.Id;

            return Profiles.FirstOrDefault(p => p.FkDomain == domainId && p.FkDomainDns != null && p.FkDomainDns == dnsId)
                ?? Profiles.FirstOrDefault(p => p.FkDomain == domainId && p.FkDomainDns == null)
                ?? Profiles.FirstOrDefault(p => p.FkDomain == null);
        }

        public virtual ViewNodeModel GetViewNodeModel(CmsRequestContext requestContext)
        {
            return ViewNodeModel.Create(requestContext, this);
        }

        public override string ToString() => $"{Id}:{Url}";
    }
}
