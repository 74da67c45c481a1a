namespace QuaraNo.Cms.Portal.Domain
{
    /// <summary>
    /// The site owner as the site owner tab posts it, with the domain it belongs to.
    /// </summary>
    public class SiteOwnerViewModel : SiteOwnerModel
    {
        public uint? FkDomain { get; set; }
    }
}
