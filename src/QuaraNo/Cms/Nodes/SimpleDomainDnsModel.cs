using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A host name of a domain. Default marks the domain's default host name (set from the
    /// domain's FkDefaultDns when the domain is loaded, set by the editor on save).
    /// </summary>
    public class SimpleDomainDnsModel
    {
        [EntityProjector(true)]
        [DomainDnsField(DomainDnsFieldIndex.Id)]
        public uint? Id { get; set; }

        [DomainDnsField(DomainDnsFieldIndex.FkDomain)]
        public uint? FkDomain { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [DomainDnsField(DomainDnsFieldIndex.Dns)]
        public string Dns { get; set; }

        [DomainDnsField(DomainDnsFieldIndex.ForceDefaultDns)]
        public bool? ForceDefaultDns { get; set; }

        public bool? Default { get; set; }
    }
}
