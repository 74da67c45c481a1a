using System;

namespace QuaraNo.Cms.MonitorExecution
{
    /// <summary>
    /// One background run as the task monitor lists it.
    /// </summary>
    public class CmsMonitorTaskModel
    {
        public Guid Id { get; set; }
        public string Identifier { get; set; }
        public DateTime Started { get; set; }
        public DateTime? Finished { get; set; }

        /// <summary>
        /// Running, Done or Error.
        /// </summary>
        public string State { get; set; }
        public string Error { get; set; }
    }
}
