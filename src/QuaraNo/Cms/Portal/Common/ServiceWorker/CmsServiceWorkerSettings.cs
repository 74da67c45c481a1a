/*
 * Overridable view paths, defaulting to the service's own constants; a null ServiceWorkerTemplate
 * selects the profile-dependent script under the web root.
 */
namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    public class CmsServiceWorkerSettings : ICmsServiceWorkerSettings
    {
        public string InitScriptPath { get; set; } = "~/Portal/Views/ServiceWorker/Init.cshtml";

        public string ServiceWorkerViewPath { get; set; } = "~/Portal/Views/ServiceWorker/Sw.js.cshtml";


        public string ServiceWorkerTemplate { get; set; }
    }
}
