/*
 * Extension methods that keep per-request portal state in the CmsRequestContext through its
 * Storage factories: the node service and a PortalNodeStorage holder for the node matched to the
 * request. Parents walks a node's chain of ancestors.
 */
using System.Collections.Generic;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal
{
    public static class CmsRequestContextPortalExtensions
    {
        /// <summary>
        /// Returns the nearest parent first and the topmost ancestor last; a node without a parent
        /// gives an empty list.
        /// </summary>
        public static List<SiteNode> Parents(this SiteNode node)
        {
            var list = new List<SiteNode>();

            while (node.Parent != null)
            {
                list.Add(node.Parent);
                node = node.Parent;
            }

            return list;
        }

        public static ICmsPortalNodeService PortalService(this CmsRequestContext requestContext)
        {
            return requestContext.Storage(() => requestContext.GetService<ICmsPortalNodeService>());
        }

        private static PortalNodeStorage CurrentNodeStorage(CmsRequestContext requestContext)
        {
            return requestContext.Storage(() => new PortalNodeStorage());
        }

        public static ICmsPortalNodeView PortalNode(this CmsRequestContext requestContext)
        {
            var ns = CurrentNodeStorage(requestContext);
            // Returns null when no node has been set for this request.
            return ns?.Node;
        }

        public static ICmsPortalNodeView PortalNode(this CmsRequestContext requestContext, ICmsPortalNodeView node)
        {
            var ns = CurrentNodeStorage(requestContext);
            // Returns the same node so the call can be chained; passing null clears the stored
            // node.
            ns.Node = node;
            return node;
        }

        public class PortalNodeStorage
        {
            public ICmsPortalNodeView Node { set; get; }
        }
    }
}
