using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// The node a LinkToNode node points at, with a readable description.
    /// </summary>
    public class NodeReferenceModel
    {
        [EntityProjector(true)]
        [NodeField(NodeFieldIndex.Id)]
        public uint? Id { get; set; }

        public string Description { get; set; }
    }
}
