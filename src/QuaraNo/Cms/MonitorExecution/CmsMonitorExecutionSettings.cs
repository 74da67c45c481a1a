using System;

namespace QuaraNo.Cms.MonitorExecution
{
    /// <summary>
    /// One piece of background work for the monitor execution service.
    /// </summary>
    public class CmsMonitorExecutionSettings
    {
        /// <summary>
        /// Name under which the run is listed in the task monitor.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// When true (the default) a run is skipped while another with the same identifier is
        /// still running.
        /// </summary>
        public bool UniqueExecution { get; set; } = true;

        public Action Action { get; set; }

        /// <summary>
        /// Receives the exception the action threw.
        /// </summary>
        public Action<Exception> Error { get; set; }
    }
}
