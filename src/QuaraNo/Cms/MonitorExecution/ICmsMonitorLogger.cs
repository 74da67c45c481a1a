using System.Collections.Generic;

namespace QuaraNo.Cms.MonitorExecution
{
    public interface ICmsMonitorLogger
    {
        /// <summary>
        /// The running background tasks followed by the latest finished ones, newest first.
        /// </summary>
        List<CmsMonitorTaskModel> Overview();
    }
}
