/*
 * Resolves which domain serves an HTTP request. GetDomain takes the request URL and host, and
 * takes the cached domain and DNS collections from the service provider, treating a missing cache
 * as empty. DetectAndSetDomain then matches the host against the DNS names without regard to case.
 * Match tells whether a DNS name matched; if none did, the lowest-id domain serves the request,
 * with its default or else first DNS name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Requests
{
    /// <summary>
    /// Finds the domain of a request: the domain whose DNS name is the request's host name; when
    /// none matches, the first domain (lowest id) serves the request.
    /// </summary>
    public class DomainRequestService : IDomainRequestService
    {
        protected readonly IServiceProvider Services;

        public DomainRequestService(IServiceProvider services)
        {
            Services = services;
        }

        public virtual DomainRequestResult GetDomain(HttpContext httpContext)
        {
            var request = new DomainRequestResult()
            {
                RequestUri = new Uri(httpContext.Request.GetDisplayUrl()),
                RequestedHostname = httpContext.Request.Host.Host
            };

            var domains = Services.GetService<EntityCollectionCache<DomainEntity>>()?.Collection ?? Enumerable.Empty<DomainEntity>();
            var dns = Services.GetService<EntityCollectionCache<DomainDnsEntity>>()?.Collection ?? Enumerable.Empty<DomainDnsEntity>();

            return DetectAndSetDomain(request, domains, dns);
        }

        public virtual DomainRequestResult DetectAndSetDomain(DomainRequestResult request, IEnumerable<IDomainEntity> domains, IEnumerable<IDomainDnsEntity> dns)
        {
            var domainList = (domains ?? Enumerable.Empty<IDomainEntity>()).ToList();
            var dnsList = (dns ?? Enumerable.Empty<IDomainDnsEntity>()).ToList();
            // The Host value wins; the URI's host is used only when RequestedHostname is null.
            var hostname = request.RequestedHostname ?? request.RequestUri?.Host;

            var match = dnsList.FirstOrDefault(d => string.Equals(d.Dns, hostname, StringComparison.OrdinalIgnoreCase));
            // A DNS name whose FkDomain names no known domain counts as no match, and the fallback
            // below replaces both domain and name.
            var domain = match != null ? domainList.FirstOrDefault(d => d.Id == match.FkDomain) : null;
            request.Match = domain != null;

            if (domain == null)
            {
                // With no domains at all, Domain and DomainDns end up null. E.g. domain 1 with
                // FkDefaultDns 9 and names 5 and 9 gives name 9; without FkDefaultDns it gives
                // name 5.
                domain = domainList.OrderBy(d => d.Id).FirstOrDefault();
                // The domain's default DNS name, else its first one.
                match = domain == null ? null : dnsList.Where(d => d.FkDomain == domain.Id)
                    .OrderBy(d => domain.FkDefaultDns != null && d.Id == domain.FkDefaultDns ? 0 : 1)
                    .ThenBy(d => d.Id)
                    .FirstOrDefault();
            }

            request.Domain = domain;
            request.DomainDns = match;

            return request;
        }
    }
}
