using System.Collections.Generic;
using QuaraNo.Cms.Portal.Common.ListArticles;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    /// <summary>
    /// The list nodes (nodes holding articles) and their feed settings.
    /// </summary>
    public interface IListNodeService
    {
        /// <summary>
        /// The list nodes of the request's domain; without a pager, all of them.
        /// </summary>
        List<ListNodeModel> ListNodes(CmsRequestContext requestContext, ListNodeAutoloadMoreModel pager = null);
    }
}
