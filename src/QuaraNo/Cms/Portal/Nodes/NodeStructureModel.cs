/*
 * Request shape for a node tree: each entry has a node id and optional child entries, nested to
 * any depth.
 */
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Nodes;

public class NodeStructureModel {
  public class NodeStructure {
    public uint id { get; set; }
    public List<NodeStructure>? ch { get; set; }
  }

  [Required]
  public List<NodeStructure> str { get; set; }

}
