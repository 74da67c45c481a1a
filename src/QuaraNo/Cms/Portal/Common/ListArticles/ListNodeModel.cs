/*
 * Binds node-list settings: each property maps to a node field or a node-list field through its
 * attribute, covering title, state and the RSS syndication limits.
 */
using System.ComponentModel.DataAnnotations;

using QuaraNo.Cms.Entities;

using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace QuaraNo.Cms.Portal.Common.ListArticles
{
  public class ListNodeModel
  {
    #region Properties

    /// <summary>
    /// Nullable together with Required, so a missing id fails validation instead of binding as
    /// zero.
    /// </summary>
    [Required]
    [NodeField(NodeFieldIndex.Id)]
    public uint? Id { get; set; }

    /// <summary>
    /// BindNever keeps request data from setting this value, so a posted form can't change the list
    /// id.
    /// </summary>
    [BindNever]
    [NodesListsField(NodesListsFieldIndex.FkNodeList)]
    public uint? FkNodeList { get; set; }

    [NodeField(NodeFieldIndex.Title)]
    public string Title { get; set; }

    [NodeField(NodeFieldIndex.State)]
    public eNodeState? State { get; set; }

    [NodesListsField(NodesListsFieldIndex.RssAllowSyndicate)]
    public bool? RssAllowSyndicate { get; set; }

    [NodesListsField(NodesListsFieldIndex.RssMaxDays)]
    public uint? RssMaxDays { get; set; }

    [NodesListsField(NodesListsFieldIndex.RssMaxRecords)]
    public uint? RssMaxRecords { get; set; }
    #endregion Properties
  }
}
