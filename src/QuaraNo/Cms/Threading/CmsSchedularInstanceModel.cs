using System;
using System.Collections.Generic;
using QuaraNo.Common.Schedular;

namespace QuaraNo.Cms.Threading
{
    /// <summary>
    /// A saved schedule as the scheduler runs it.
    /// </summary>
    public class CmsSchedularInstanceModel
    {
        public uint Id { get; set; }
        public uint? FkDomain { get; set; }
        public SchedularTerm? Term { get; set; }
        public uint? Quantity { get; set; }
        public SchedularCatchup? Catchup { get; set; }
        public DateTime? LastRunOn { get; set; }
        public string ObjectType { get; set; }
        public string Parameters { get; set; }

        /// <summary>
        /// The active child schedules, in Prio order; they run after this one at the same moment.
        /// </summary>
        public List<CmsSchedularInstanceModel> Children { get; set; } = new List<CmsSchedularInstanceModel>();

        public List<CmsSchedularLimitModel> Limits { get; set; } = new List<CmsSchedularLimitModel>();
    }
}
