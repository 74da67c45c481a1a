/*
 * Scheduled clean-up. It deletes sessions and log rows older than the configured number of days
 * before moment, logs how many went, and then raises the maintenance event. The event fires only
 * after the database helper is disposed, so handlers run after the deletes.
 */
using System;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Threading;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Common.Maintenance
{
    /// <summary>
    /// The scheduled clean-up: removes sessions and log rows older than the settings allow, then
    /// raises CmsEvents.OnMaintenanceRun so the rest of the program cleans up its own data.
    /// </summary>
    public class MaintenanceService : CmsSchedularInstance
    {
        protected readonly MaintenanceSettings Settings;
        protected readonly CmsEvents Events;
        protected readonly ILogger Logger;

        public MaintenanceService(MaintenanceSettings settings, CmsEvents events, ILogger<MaintenanceService> logger)
        {
            Settings = settings;
            Events = events;
            Logger = logger;
        }

        public virtual void Execute(CmsRequestContext requestContext, DateTime moment)
        {
            using (var entityHelper = EntityHelper.Create())
            {
                // Zero or less turns this clean-up off. With 30 days, sessions last modified more
                // than 30 days before moment are removed.
                if (Settings.DaysCleanupSessions > 0)
                {
                    int sessions = entityHelper.DeleteEntities<SessionEntity>(SessionFields.DateModified < moment.AddDays(-Settings.DaysCleanupSessions));
                    Logger?.LogInformation("Maintenance removed {Count} sessions", sessions);
                }
                if (Settings.DaysCleanupLogs > 0)
                {
                    // Log rows are aged by creation date, sessions by last modification.
                    int logs = entityHelper.DeleteEntities<LogEntity>(LogFields.DateCreated < moment.AddDays(-Settings.DaysCleanupLogs));
                    Logger?.LogInformation("Maintenance removed {Count} log rows", logs);
                }
            }

            // Raised even when both clean-ups are off.
            Events?.MaintenanceRun(requestContext);
        }
    }
}
