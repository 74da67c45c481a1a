namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    /// <summary>
    /// What a domain's init script does with its service worker: leave it alone, register it or
    /// unregister it.
    /// </summary>
    public enum ServiceWorkerInit
    {
        Ignore = 0,
        Register = 1,
        Unregister = 2,
    }
}
