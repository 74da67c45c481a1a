/*
 * Pairs a node id with the list nodes related to it.
 */
using QuaraNo.Cms.Portal.Common.ListArticles;

namespace QuaraNo.Cms.Portal.Nodes;

public class RelatedNodeModel {
  public uint? FkNode { get; set; }
  public List<ListNodeModel>? RelatedNodes { get; set; }
}
