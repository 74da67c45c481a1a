namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    /// <summary>
    /// The views the service-worker scripts are rendered from, and the script template.
    /// </summary>
    public interface ICmsServiceWorkerSettings
    {
        string InitScriptPath { get; set; }

        string ServiceWorkerViewPath { get; set; }

        string ServiceWorkerTemplate { get; set; }
    }
}
