using System;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Threading
{
    /// <summary>
    /// A window in which a schedule may run: on Day (every day when null) from TimeStart up to
    /// TimeEnd (open ends when null; a window whose end lies before its start runs past midnight).
    /// </summary>
    public class CmsSchedularLimitModel
    {
        [EntityProjector(true)]
        [CmsSchedularLimitField(CmsSchedularLimitFieldIndex.Id)]
        public uint? Id { get; set; }

        [CmsSchedularLimitField(CmsSchedularLimitFieldIndex.Day)]
        public DayOfWeek? Day { get; set; }

        [CmsSchedularLimitField(CmsSchedularLimitFieldIndex.TimeStart)]
        public TimeSpan? TimeStart { get; set; }

        [CmsSchedularLimitField(CmsSchedularLimitFieldIndex.TimeEnd)]
        public TimeSpan? TimeEnd { get; set; }

        /// <summary>
        /// True when the moment lies in this window.
        /// </summary>
        public virtual bool Allows(DateTime moment)
        {
            if (Day.HasValue && Day.Value != moment.DayOfWeek)
                return false;

            var time = moment.TimeOfDay;
            if (TimeStart.HasValue && TimeEnd.HasValue && TimeEnd.Value < TimeStart.Value)
                return time >= TimeStart.Value || time < TimeEnd.Value;
            if (TimeStart.HasValue && time < TimeStart.Value)
                return false;
            if (TimeEnd.HasValue && time >= TimeEnd.Value)
                return false;
            return true;
        }
    }
}
