namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// The changefreq values of the sitemap protocol, spelled as the protocol writes them.
    /// </summary>
    public enum SitemapChangeFrequency
    {
        always,
        hourly,
        daily,
        weekly,
        monthly,
        yearly,
        never,
    }
}
