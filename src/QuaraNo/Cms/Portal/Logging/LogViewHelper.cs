/*
 * Queries the log table and the activity stream for paged overview lists, and keeps a cached
 * id-to-label map of activities. Both queries map rows onto their view models through a projection
 * built from the model, apply only the filters that are set and pass the pager on to
 * FetchProjection. The activity cache is filled lazily by a method call and is tied to
 * ActivityFields.DateModified as its dependency; ForceUpdate makes it reload.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms;
using QuaraNo.Cms.Entities;
using QuaraNo.Common.Caching;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Logging
{
    public class LogViewHelper : ICacheControl
    {
        public virtual List<LogDataModel> Overview(LogAutoloadModel pager)
        {
            using var h = EntityHelper.Create();
            var map = EntityProjectorMapping<LogDataModel>.CreateFromModel();
            // Category and account are left-joined so that log rows without a category or account
            // still appear; sorting by Id descending lists the newest entries first.
            var query = new Query()
                .SetTable(LogFields.Table)
                .AddJoin(LogFields.Relations.LogCategory, JoinType.Left)
                .AddJoin(LogFields.Relations.Account, JoinType.Left)
                .AddOrder(LogFields.Id, OrderByDirection.Descending)
                .AddField(map.Fields());
            // A null pager or filter returns the whole unfiltered list, ordered.
            if (pager?.Filter != null)
            {
                if (pager.Filter.FkCategory.HasValue)
                {
                    query.AddCondition(LogCategoryFields.Id == pager.Filter.FkCategory);
                }
                if (pager.Filter.Level.HasValue)
                {
                    query.AddCondition(LogFields.Level == pager.Filter.Level);
                }
                // A date with any time part becomes a whole-day range; for example, 14:30 on a day
                // becomes "at or after midnight of that day and before midnight of the next".
                if (pager.Filter.DateCreated.HasValue)
                {
                    //since we have no time, we filter from 00:00 until 00:00 the day after.
                    query.AddCondition(
                        (LogFields.DateCreated >= pager.Filter.DateCreated.Value.Date)
                        & (LogFields.DateCreated < pager.Filter.DateCreated.Value.AddDays(1).Date)
                        );
                }
            }
            return h.FetchProjection(map, query, pager);
        }

        public virtual void ForceUpdate()
        {
            this._ActivityCache.ForceUpdate();
        }

        /// <summary>
        /// Holds the activity labels so that lookups do not query the database each time; the
        /// cache's dependency on DateModified links it to changes in activities.
        /// </summary>
        protected virtual CacheMethodOutput<Dictionary<uint, string>> _ActivityCache { get; }
        public LogViewHelper()
        {
            _ActivityCache = new CacheMethodOutput<Dictionary<uint, string>>();
            _ActivityCache.Dependencies = new List<iEntityField>()
            {
                ActivityFields.DateModified
            };
            _ActivityCache.MethodCall = () =>
            {
                using var h = EntityHelper.Create();
                // Activities are read sorted by label and turned into an Id-to-Label dictionary;
                // ToDictionary throws if two rows share an Id.
                return h.FetchCollection<ActivityEntity>(new OrderByCollection(ActivityFields.Label, OrderByDirection.Ascending)).ToDictionary(k => k.Id, v => v.Label);
            };
        }

        public virtual Dictionary<uint, string> CacheActivities
        {
            get
            {
                return _ActivityCache.GetObject();
            }
        }
        public virtual List<ActivityLogModel> ActivityOverview(ActivitiesAutoloadModel pager)
        {
            using var h = EntityHelper.Create();
            var map = EntityProjectorMapping<ActivityLogModel>.CreateFromModel();
            var query = new Query()
                .SetTable(ActivityStreamFields.Table)
                .AddJoin(ActivityStreamFields.Relations.Activity)
                .AddOrder(ActivityStreamFields.DateCreated, OrderByDirection.Descending)
                .AddField(map.Fields());
            if (pager?.Filter != null)
            {
                // An empty activity selection means no activity filter, not "match nothing".
                if (!pager.Filter.Activities.IsEmpty())
                {
                    query.AddCondition(ActivityStreamFields.FkActivity == pager.Filter.Activities);
                }
                // Day is cut to its date and the range ends one day later, so one calendar day of
                // stream entries is returned, newest first.
                if (pager.Filter.Day.HasValue)
                {
                    //since we have no time, we filter from 00:00 until 00:00 the day after.
                    query.AddCondition(
                        ActivityStreamFields.DateCreated >= pager.Filter.Day.Date() & ActivityStreamFields.DateCreated < pager.Filter.Day.Date().AddDay(1)
                        );
                }
            }
            return h.FetchProjection(map, query, pager);
        }
    }
}
