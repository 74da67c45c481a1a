namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// One host name of a domain.
    /// </summary>
    public interface IDomainDnsEntity
    {
        uint Id { get; }
        uint FkDomain { get; }
        string Dns { get; }
        bool? ForceDefaultDns { get; }
    }
}
