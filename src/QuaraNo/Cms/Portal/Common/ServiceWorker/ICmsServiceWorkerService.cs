using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    /// <summary>
    /// The service-worker settings of the domains and their rendered scripts.
    /// </summary>
    public interface ICmsServiceWorkerService
    {
        /// <summary>
        /// The stored settings of a domain, or null.
        /// </summary>
        DomainServiceWorkerModel DomainServiceWorkerSettingsModel(CmsRequestContext requestContext, uint fkDomain);

        /// <summary>
        /// Stores the settings of a domain (a DomainServiceWorkerSettingsModel from the form is
        /// one) and returns them as stored.
        /// </summary>
        DomainServiceWorkerModel Save(CmsRequestContext requestContext, uint fkDomain, DomainServiceWorkerModel model);

        /// <summary>
        /// The rendered scripts of the request's domain, or null when it has no settings.
        /// </summary>
        DomainServiceWorkerCacheModel ServiceWorkerDomainCache(CmsRequestContext requestContext);

        /// <summary>
        /// The cache name of the domain's worker; it changes with each build.
        /// </summary>
        string CacheName(IDomainEntity domain);
    }
}
