namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    /// <summary>
    /// A domain's stored service worker settings: the entity row or its projection.
    /// </summary>
    public interface ICmsDomainServiceWorkerEntity
    {
        uint? Id { get; }
        ServiceWorkerInit? ScriptInit { get; }
        string ServiceWorker { get; }
    }
}
