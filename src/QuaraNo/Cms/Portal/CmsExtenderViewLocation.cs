namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// Where extension tabs are shown.
    /// </summary>
    public enum CmsExtenderViewLocation
    {
        /// <summary>The tabs of a domain (CmsDomain/Forms/DomainTabs).</summary>
        DomainTabs = 0,
        /// <summary>After the built-in tabs of a page.</summary>
        Bottom = 1,
    }
}
