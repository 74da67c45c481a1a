using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Requests
{
    /// <summary>
    /// Finds the domain of a request from its host name.
    /// </summary>
    public interface IDomainRequestService
    {
        DomainRequestResult GetDomain(HttpContext httpContext);

        DomainRequestResult DetectAndSetDomain(DomainRequestResult request, IEnumerable<IDomainEntity> domains, IEnumerable<IDomainDnsEntity> dns);
    }
}
