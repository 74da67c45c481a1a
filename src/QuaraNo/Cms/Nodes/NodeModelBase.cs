using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// The identity of a node in the editor.
    /// </summary>
    public class NodeModelBase
    {
        [EntityProjector(true)]
        [NodeField(NodeFieldIndex.Id)]
        public uint? Id { get; set; }
    }
}
