/*
 * Per-domain service worker settings, serialized as JSON into the service worker row; Init starts
 * as Ignore.
 */
using System.Collections.Generic;

namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    public class DomainServiceWorkerModel
    {
        public ServiceWorkerInit? Init { get; set; } = ServiceWorkerInit.Ignore;

        public string NotificationTitle { get; set; }

        public bool? AllowCache { get; set; }

        public List<string> PathsToCache { get; set; }
    }
}
