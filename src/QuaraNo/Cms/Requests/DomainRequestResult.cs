using System;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Requests
{
    /// <summary>
    /// The host of a request and the domain and DNS entry found for it.
    /// </summary>
    public class DomainRequestResult
    {
        public Uri RequestUri { get; set; }
        public string RequestedHostname { get; set; }
        public IDomainEntity Domain { get; set; }
        public IDomainDnsEntity DomainDns { get; set; }

        /// <summary>
        /// The host name matched a DNS entry; false when the first domain was taken as fallback.
        /// </summary>
        public bool Match { get; set; }
    }
}
