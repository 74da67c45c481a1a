/*
 * One domain's rendered service worker output and the inputs its views read, built by
 * RenderServiceWorkerForDomain and stored per domain in the cache.
 */
namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    public class DomainServiceWorkerCacheModel
    {
        public uint? FkDomain { get; set; }

        public string InitView { get; set; }

        public string ServiceWorkerView { get; set; }

        public string ServiceWorkerVirtualPath { get; set; }

        public string ServiceWorkerTemplate { get; set; }

        public string CacheName { get; set; }

        public DomainServiceWorkerModel Settings { get; set; }
    }
}
