using System;
using Microsoft.AspNetCore.Http;
using QuaraNo.Cms.Requests;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The context the request-helper middleware fills for an HTTP request: domain from the host
    /// name, session from the cookie, culture.
    /// </summary>
    public class RequestHelper : CmsOnlineRequestContext
    {
        public RequestHelper(IServiceProvider services, HttpContext httpContext)
            : base(services, httpContext)
        {
        }

        /// <summary>
        /// The domain detection this request was set up with.
        /// </summary>
        public DomainRequestResult DomainRequest { get; protected set; }

        /// <summary>
        /// Takes the domain and DNS entry of the detection result as this request's and reports
        /// the match.
        /// </summary>
        public virtual CmsRequestedDomainResult DetectDomainRefresh(DomainRequestResult domainRequest)
        {
            if (domainRequest == null)
            {
                return null;
            }

            DomainRequest = domainRequest;
            Domain = domainRequest.Domain;
            DomainDns = domainRequest.DomainDns;

            return new CmsRequestedDomainResult()
            {
                FkDomain = Domain?.Id,
                FkDomainDns = DomainDns?.Id,
                Dns = DomainDns?.Dns,
                RequestedHostname = domainRequest.RequestedHostname,
                Match = domainRequest.Match
            };
        }
    }
}
