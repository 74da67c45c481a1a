namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// The kind of installation that runs: Debug (development), Beta (test installations) or
    /// Portal (the back office in production).
    /// </summary>
    public enum CmsApplicationProfile
    {
        Debug,
        Beta,
        Portal
    }
}
