/*
 * Filter for loading application log rows in batches, by category id, logging level and creation
 * date.
 */
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Logging;

namespace QuaraNo.Cms.Portal.Logging;

public class LogAutoloadModel : AutoloadModel<LogAutoloadModel.LogAutoloadFilterModel>
{
  public class LogAutoloadFilterModel
  {
    public uint? FkCategory { get; set; }
    public ApplicationLoggingLevel? Level { get; set; }
    public DateTime? DateCreated { get; set; }
  }
}
