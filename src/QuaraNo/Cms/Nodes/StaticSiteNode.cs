namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A node defined in code rather than in the database, such as a portal page.
    /// </summary>
    public class StaticSiteNode : SiteNode
    {
    }
}
