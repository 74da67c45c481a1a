namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    /// <summary>
    /// The fields of CmsDomainServiceWorkerFields, for CmsDomainServiceWorkerFieldAttribute.
    /// </summary>
    public enum CmsDomainServiceWorkerFieldIndex
    {
        Id,
        FkDomain,
        ScriptInit,
        ServiceWorker,
        DateModified,
    }
}
