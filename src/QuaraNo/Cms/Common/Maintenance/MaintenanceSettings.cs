using Microsoft.Extensions.Configuration;

namespace QuaraNo.Cms.Common.Maintenance
{
    /// <summary>
    /// How long the maintenance run keeps old rows, in days; a "Maintenance" section in the
    /// configuration overrides the defaults. 0 or less keeps them for ever.
    /// </summary>
    public class MaintenanceSettings
    {
        public MaintenanceSettings()
        {
        }

        public MaintenanceSettings(IConfiguration configuration)
        {
            configuration?.GetSection("Maintenance").Bind(this);
        }

        public int DaysCleanupSessions { get; set; } = 30;
        public int DaysCleanupLogs { get; set; } = 90;
        public int DaysCleanupRequestLog { get; set; } = 30;
    }
}
