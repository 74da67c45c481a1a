using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Request contexts for work outside an HTTP request (background tasks, rendering for a
    /// domain). The context is the one of the scope, so services of the scope share it.
    /// </summary>
    public static class ServiceScopeRequestContextExtensions
    {
        /// <summary>
        /// The context of the scope, without domain or account: it acts for the system.
        /// </summary>
        public static CmsRequestContext CreateLocalRequestSystemAccountContext(this IServiceScope scope)
        {
            var requestContext = scope.ServiceProvider.GetRequiredService<CmsRequestContext>();
            requestContext.Session ??= new CmsEntitySession(requestContext, null);

            return requestContext;
        }

        /// <summary>
        /// The context of the scope for the given domain and host name.
        /// </summary>
        public static CmsRequestContext CreateLocalRequestContext(this IServiceScope scope, IDomainEntity domain, IDomainDnsEntity domainDns)
        {
            var requestContext = scope.ServiceProvider.GetRequiredService<CmsRequestContext>();
            requestContext.Domain = domain;
            requestContext.DomainDns = domainDns;
            requestContext.Session ??= new CmsEntitySession(requestContext, null);

            return requestContext;
        }
    }
}
