/*
 * Registers the infrastructure services, all as singletons, so each exists once per container.
 * Where an interface and its class must share state, the interface is registered through a factory
 * that returns the concrete singleton. That way both names give the same object.
 */
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Common.Maintenance;
using QuaraNo.Cms.Download;
using QuaraNo.Cms.Logging;
using QuaraNo.Cms.MarkdownParser;
using QuaraNo.Cms.MonitorExecution;
using QuaraNo.Cms.Threading;
using QuaraNo.Cms.TrackMutations;

namespace QuaraNo.Cms
{
    public static class CmsInfraServiceCollectionExtensions
    {
        /// <summary>
        /// The log, activities, background tasks, scheduler, maintenance, change tracking,
        /// markdown and download services.
        /// </summary>
        public static IServiceCollection AddCmsInfra(this IServiceCollection services)
        {
            services.AddHttpContextAccessor();

            services.AddSingleton<ApplicationLogging>();
            // Two ApplicationLogging types from different namespaces, each registered in its own
            // right.
            services.AddSingleton<QuaraNo.Cms.Portal.Logging.ApplicationLogging>();
            services.AddSingleton<ICmsActivitiesService, CmsActivitiesService>();

            services.AddSingleton<CmsMonitorExecutionService>();
            // Both interfaces resolve to the one CmsMonitorExecutionService instance.
            // AddSingleton<I, C> would create a separate instance for each.
            services.AddSingleton<ICmsMonitorExecutionService>(s => s.GetRequiredService<CmsMonitorExecutionService>());
            services.AddSingleton<ICmsMonitorLogger>(s => s.GetRequiredService<CmsMonitorExecutionService>());
            services.AddSingleton<iCmsTaskHelper, CmsTaskHelper>();

            services.AddSingleton<MaintenanceSettings>();
            services.AddSingleton<iCmsSchedular, CmsSchedular>();

            services.AddSingleton<MutationLoggerHelper>();
            // An open generic registration: one instance for each closed type asked for.
            services.AddSingleton(typeof(DefaultMutationHandler<>));
            services.AddSingleton<MutationHandlerContainer>();
            services.AddSingleton<MutationTracker<MutationHandlerContainer>>();
            // The wait handler is the tracker itself, so waiting and tracking share state.
            services.AddSingleton<IMutationHandlerWaitHandler>(s => s.GetRequiredService<MutationTracker<MutationHandlerContainer>>());

            services.AddSingleton<CmsMarkdownHelper>();

            services.AddSingleton<DownloadRequestHelper>();
            // The same instance through both names matters here, because the helper keeps
            // downloads in memory. Peek finds only what Add stored on that object.
            services.AddSingleton<IDownloadRequestHelper>(s => s.GetRequiredService<DownloadRequestHelper>());

            return services;
        }
    }
}
