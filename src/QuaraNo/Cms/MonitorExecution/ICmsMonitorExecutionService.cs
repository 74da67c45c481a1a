using System.Threading.Tasks;

namespace QuaraNo.Cms.MonitorExecution
{
    public interface ICmsMonitorExecutionService
    {
        /// <summary>
        /// Starts the action on a background thread; its exception goes to the Error callback.
        /// The task ends with the run; it is false when a unique run was skipped.
        /// </summary>
        Task<bool> ExecuteAsync(CmsMonitorExecutionSettings settings);
    }
}
