/*
 * Service worker settings together with the domain id they belong to.
 */
namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    public class DomainServiceWorkerSettingsModel : DomainServiceWorkerModel
    {
        public uint? FkDomain { get; set; }
    }
}
