/*
 * Holds an optional id and scheduled day, with no logic.
 */
using System;

namespace QuaraNo.Cms.Portal.Test
{
    public class CmsElementTestScheduleModel
    {
        public int? Id { get; set; }
        public DateTime? ScheduledDay { get; set; }
    }
}
