using System;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A domain in lists: the overview and the node editor's domain choice.
    /// </summary>
    public class SimpleDomainModel
    {
        [EntityProjector(true)]
        [DomainField(DomainFieldIndex.Id)]
        public uint? Id { get; set; }

        [DomainField(DomainFieldIndex.Name)]
        public string Name { get; set; }

        [DomainField(DomainFieldIndex.Description)]
        public string Description { get; set; }

        // The domain list shows the role by its name.
        [DomainField(DomainFieldIndex.Role), System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DomainRole? Role { get; set; }

        /// <summary>
        /// The last recorded change of the domain (set by the overview's projector).
        /// </summary>
        public DateTime? MutationDate { get; set; }
    }
}
