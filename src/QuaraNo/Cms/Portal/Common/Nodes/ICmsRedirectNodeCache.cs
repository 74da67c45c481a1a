using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    /// <summary>
    /// The redirect targets of the active redirect nodes, cached.
    /// </summary>
    public interface ICmsRedirectNodeCache
    {
        /// <summary>
        /// The target of a redirect node, or null.
        /// </summary>
        string GetUrl(CmsRequestContext requestContext, SiteNode node);

        void ForceUpdate();
    }
}
