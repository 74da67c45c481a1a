/*
 * Row model for one application log entry, joining the log with its category name and the account
 * username. The stored integer address is kept out of serialized output, and IPv4 exposes it as
 * text instead.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Logging;
using QuaraNo.Cms.Portal.Common;
using QuaraNo.Cms.Portal.Common.ListArticles;
using QuaraNo.Common;

namespace QuaraNo.Cms.Portal.Logging;

public class LogDataModel
{
  [LogField(LogFieldIndex.Id)] 
  public int? Id { get; set; }

  [LogCategoryField(LogCategoryFieldIndex.Name)] 
  public string? Category { get; set; }

  [Display(Name = "Date")]
  [LogField(LogFieldIndex.DateCreated)]
  public DateTime? DateCreated { get; set; }

  [LogField(LogFieldIndex.Log)] 
  public string? Log { get; set; }

  [Display(Name = "Session")]
  [LogField(LogFieldIndex.FkSession)]
  public int? FkSession { get; set; }

  [Display(Name = "Account")]
  [AccountField(AccountFieldIndex.Username)]
  public string? Account { get; set; }

  [IgnoreDataMember] [LogField(LogFieldIndex.IpV4Int)]
  public int? IpV4Int { get; set; }

  [LogField(LogFieldIndex.Level)]
  public ApplicationLoggingLevel? Level { get; set; }

  /// <summary>
  /// Null when no address integer is stored; otherwise GetIPv4FromInt builds the address and it is
  /// rendered as a string.
  /// </summary>
  public string? IPv4 => this.IpV4Int.HasValue ? QuaraNo.Common.IPAddressExtension.GetIPv4FromInt(this.IpV4Int.Value).ToString() : null;
  
}
