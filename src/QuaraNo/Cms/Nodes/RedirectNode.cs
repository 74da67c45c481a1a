namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A node that only sends the visitor to its Url.
    /// </summary>
    public class RedirectNode : SiteNode
    {
    }
}
