/*
 * Holds one node_view row for editing: each property carries the NodeViewField index of the row
 * field it stands for, and ViewType and ViewPath must be set for the model to pass validation.
 */
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A view, layout or action path that nodes and domains refer to (node_view row).
    /// </summary>
    public class NodeDefinedViewModel
    {
        [EntityProjector(true)]
        [NodeViewField(NodeViewFieldIndex.Id)]
        public uint? Id { get; set; }

        [NodeViewField(NodeViewFieldIndex.FkDomain)]
        public uint? FkDomain { get; set; }

        /// <summary>
        /// Because the type is nullable, a missing view type stays null and fails Required instead
        /// of taking the enum's default value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [NodeViewField(NodeViewFieldIndex.ViewType)]
        public eNodeViewType? ViewType { get; set; }

        [NodeViewField(NodeViewFieldIndex.Description)]
        public string Description { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only paths.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [NodeViewField(NodeViewFieldIndex.ViewPath)]
        public string ViewPath { get; set; }
    }
}
