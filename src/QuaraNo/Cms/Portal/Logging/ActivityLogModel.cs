/*
 * Row model for one activity stream entry, with each property tied to an activity or activity
 * stream field. The Data property turns the stored payload into a typed object. ObjectType names
 * the type, ObjData holds the JSON, and the result is cached after the first successful parse.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using QuaraNo.Cms.Entities;
using QuaraNo.Common;

namespace QuaraNo.Cms.Portal.Logging;

public class ActivityLogModel
{
  [ActivityStreamField(ActivityStreamFieldIndex.Id)] public uint? Id { get; set; }

  [ActivityField(ActivityFieldIndex.Id)] public uint? FkActivity { get; set; }

  [ActivityField(ActivityFieldIndex.Label)] public string? Label { get; set; }

  [ActivityStreamField(ActivityStreamFieldIndex.DateCreated)]
  public DateTime? DateCreated { get; set; }

  [ActivityStreamField(ActivityStreamFieldIndex.DateModified)]
  public DateTime? DateModified { get; set; }

  [ActivityStreamField(ActivityStreamFieldIndex.Progress)]
  public short? Progress { get; set; }

  [ActivityStreamField(ActivityStreamFieldIndex.FkAccount)]
  public uint? FkAccount { get; set; }

  [IgnoreDataMember]
  [ActivityField(ActivityFieldIndex.ObjectType)]
  public string? ObjectType { get; set; }

  [IgnoreDataMember]
  [ActivityStreamField(ActivityStreamFieldIndex.ObjData)]
  public string? ObjData { get; set; }

  /// <summary>
  /// Holds the parsed payload; a null here is never cached, so the type lookup and parse run again
  /// on each read until one succeeds.
  /// </summary>
  private object? dataObjectCache;

  public object? Data
  {
    get
    {
      // Data is null when either ObjectType or ObjData is blank after trimming, when the type name
      // does not resolve, or when parsing throws.
      if (this.dataObjectCache == null)
      {
        string objectType = (this.ObjectType ?? "").Trim();
        if (!String.IsNullOrEmpty(objectType))
        {
          string objData = (this.ObjData ?? "").Trim();
          if (!String.IsNullOrEmpty(objData))
          {
            Type? type = TypeResolveHelper.Resolve(objectType);
          
            if (type != null)
            {
              try
              {
                this.dataObjectCache = JsonConvert.DeserializeObject(this.ObjData.Trim(), type);
              }
              catch
              {
                // Catch convert failures
                this.dataObjectCache = null;
              }
            }
          }
        }
      }
      return this.dataObjectCache;
    }
  }
}
