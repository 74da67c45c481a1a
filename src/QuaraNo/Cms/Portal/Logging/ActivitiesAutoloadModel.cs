/*
 * Filter for loading activity entries in batches: optional activity ids and an optional day to
 * narrow the list.
 */
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Portal.Logging;

public class ActivitiesAutoloadModel : AutoloadModel<ActivitiesAutoloadModel.ActivitiesFilter> {
  public class ActivitiesFilter {
    public List<uint>? Activities { get; set; }

    public DateTime? Day { get; set; }
  }
}
