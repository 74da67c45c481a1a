namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// The sections of the portal menu, in menu order.
    /// </summary>
    public enum CmsPageGroup
    {
        Home = 0,
        System = 1,
        Logging = 2,
        Testing = 3,
        Advanced = 4,
    }
}
