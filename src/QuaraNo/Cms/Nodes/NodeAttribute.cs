using System;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// Marks a model property that is filled with a node of the site structure
    /// (NodeContainer.UpdateNodeReferences): the node with the given id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NodeAttribute : Attribute
    {
        public NodeAttribute(uint id)
        {
            Id = id;
        }

        public uint Id { get; }

        public virtual SiteNode GetNode(CmsRequestContext requestContext, NodeContainer nodeContainer)
        {
            return nodeContainer?.NodeById(Id);
        }
    }
}
