/*
 * Lucene document for one node. NodeID is unique in results, FkDomains filters by domain, and
 * Title and Tags carry more weight. CmsUrl is stored without analysis, so it is indexed exactly as
 * given.
 */
using System.ComponentModel.DataAnnotations;
using QuaraNo.Common.Lucene;

namespace QuaraNo.Cms.Portal.Nodes;

public class NodeSearchModel : LuceneScoreModel {

  [LuceneIndex(UniqueInResult = true)]
  public uint? NodeID { get; set; }

  /// <summary>
  /// QueryIndex always adds 0 to the filter values next to the requested domain.
  /// </summary>
  [LuceneIndex(Filter = true)]
  public List<uint> FkDomains { get; set; }

  [LuceneIndex(Weight = FieldWeight.Important)]
  public string? Title { get; set; }

  [LuceneIndex]
  public string? Article { get; set; }

  [LuceneIndex]
  public string? Description { get; set; }

  [LuceneIndex(Weight = FieldWeight.Important)]
  public List<string>? Tags { get; set; }

  [LuceneIndex]
  public List<string>? Files { get; set; }
  [LuceneIndex(Analyze = false)]
  public string? CmsUrl { get; set; }
  public float? Score { get; set; }
}
