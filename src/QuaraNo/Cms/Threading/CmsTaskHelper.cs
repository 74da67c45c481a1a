/*
 * Runs an ActivityTask in the background through the monitor execution service, labelled by type
 * name and TaskID so each run is listed on its own. When the task is also an IActivity, its
 * Progress is saved as 0 before queueing, then as 100 or -1 after the run, and on an error the
 * message is saved too. The task runs in a new service scope with a system account context, which
 * takes the caller's domain when it has none of its own.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.MonitorExecution;

namespace QuaraNo.Cms.Threading
{
    /// <summary>
    /// Queues ActivityTasks on the monitor execution service, so the task monitor lists them.
    /// </summary>
    public class CmsTaskHelper : iCmsTaskHelper
    {
        protected readonly ICmsMonitorExecutionService MonitorExecution;
        protected readonly IServiceScopeFactory ServiceScopeFactory;
        protected readonly ILogger Logger;

        public CmsTaskHelper(ICmsMonitorExecutionService monitorExecution, IServiceScopeFactory serviceScopeFactory, ILogger<CmsTaskHelper> logger)
        {
            MonitorExecution = monitorExecution;
            ServiceScopeFactory = serviceScopeFactory;
            Logger = logger;
        }

        public virtual void Add(CmsRequestContext requestContext, ActivityTask task)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));

            // An unset TaskID gets a new GUID in 32-digit form, so the Identifier below differs
            // for each run.
            task.TaskID ??= Guid.NewGuid().ToString("N");
            var activity = task as IActivity;
            // Captured here, so the background action uses the caller's domain without reading
            // requestContext later.
            var domain = requestContext?.Domain;

            if (activity != null)
            {
                activity.Progress = 0;
                activity.Save(requestContext);
            }

            MonitorExecution.ExecuteAsync(new CmsMonitorExecutionSettings()
            {
                Identifier = $"{task.GetType().Name} {task.TaskID}",
                UniqueExecution = false,
                Action = () =>
                {
                    using (var scope = ServiceScopeFactory.CreateScope())
                    using (var context = scope.CreateLocalRequestSystemAccountContext())
                    {
                        context.Domain ??= domain;
                        var succes = task.ExecuteTask(context);
                        if (activity != null)
                        {
                            // ExecuteTask returning false saves -1, the same progress an error
                            // gives.
                            activity.Progress = (short)(succes ? 100 : -1);
                            activity.Save(context);
                        }
                    }
                },
                Error = ex =>
                {
                    if (activity == null)
                        return;
                    using (var scope = ServiceScopeFactory.CreateScope())
                    using (var context = scope.CreateLocalRequestSystemAccountContext())
                    {
                        activity.Progress = -1;
                        activity.Error = ex.Message;
                        activity.Save(context);
                    }
                }
            });
        }
    }
}
