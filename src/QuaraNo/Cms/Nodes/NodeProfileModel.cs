/*
 * Carries one profile of a node: the settings for how the node is served on a domain. Every field
 * is nullable, so an unset column stays null. Each property is tied to a NodeProfileFieldIndex
 * column by its attribute. SiteStructureHelper.ToProfileModel fills the model field by field from
 * a NodeProfileEntity and keeps each node's profiles in Id order.
 */
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// How a node is served on a domain: view, layout, culture and access.
    /// </summary>
    public class NodeProfileModel
    {
        [EntityProjector(true)]
        [NodeProfileField(NodeProfileFieldIndex.Id)]
        public uint? Id { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.FkNode)]
        public uint? FkNode { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.Description)]
        public string Description { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.FkAuthorizationAccess)]
        public uint? FkAuthorizationAccess { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.FkDomain)]
        public uint? FkDomain { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.FkDomainDns)]
        public uint? FkDomainDns { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.FkLayout)]
        public uint? FkLayout { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.FkView)]
        public uint? FkView { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.FkCulture)]
        public uint? FkCulture { get; set; }

        /// <summary>
        /// The three flags are bool? so a profile can leave them unset; nothing in this model turns
        /// null into false.
        /// </summary>
        [NodeProfileField(NodeProfileFieldIndex.HttpsRequired)]
        public bool? HttpsRequired { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.AccountRequired)]
        public bool? AccountRequired { get; set; }

        [NodeProfileField(NodeProfileFieldIndex.ForceSession)]
        public bool? ForceSession { get; set; }
    }
}
