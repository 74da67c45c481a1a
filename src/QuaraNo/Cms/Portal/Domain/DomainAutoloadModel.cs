namespace QuaraNo.Cms.Portal.Domain
{
    /// <summary>
    /// Paging of the domain overview.
    /// </summary>
    public class DomainAutoloadModel : AutoloadModel
    {
    }
}
