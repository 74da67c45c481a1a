namespace QuaraNo.Cms.Requests
{
    /// <summary>
    /// How the host name of a request matched the configured domains.
    /// </summary>
    public class CmsRequestedDomainResult
    {
        public uint? FkDomain { get; set; }
        public uint? FkDomainDns { get; set; }
        public string RequestedHostname { get; set; }
        public string Dns { get; set; }

        /// <summary>
        /// The host name is one of the domain's DNS names; false when the domain was taken as
        /// fallback.
        /// </summary>
        public bool Match { get; set; }
    }
}
