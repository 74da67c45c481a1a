/*
 * Starts actions on long-running tasks, records each run as a CmsMonitorTaskModel and keeps a list
 * of what runs now and what ran recently. ExecuteAsync registers a run in running. Run executes it
 * and, whatever happens, moves it to the front of history, which holds at most HistorySize
 * entries. Overview joins both lists. A run with UniqueExecution is skipped while another run with
 * the same Identifier is registered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace QuaraNo.Cms.MonitorExecution
{
    /// <summary>
    /// Runs background work on its own threads and keeps the list the task monitor shows.
    /// </summary>
    public class CmsMonitorExecutionService : ICmsMonitorExecutionService, ICmsMonitorLogger
    {
        /// <summary>
        /// Finished runs kept for the overview.
        /// </summary>
        public const int HistorySize = 50;

        protected readonly ILogger Logger;
        private readonly ConcurrentDictionary<Guid, CmsMonitorTaskModel> running = new ConcurrentDictionary<Guid, CmsMonitorTaskModel>();
        private readonly LinkedList<CmsMonitorTaskModel> history = new LinkedList<CmsMonitorTaskModel>();
        private readonly object startLock = new object();

        public CmsMonitorExecutionService(ILogger<CmsMonitorExecutionService> logger)
        {
            Logger = logger;
        }

        public virtual Task<bool> ExecuteAsync(CmsMonitorExecutionSettings settings)
        {
            if (settings?.Action == null)
                throw new ArgumentNullException(nameof(settings));

            var model = new CmsMonitorTaskModel()
            {
                Id = Guid.NewGuid(),
                Identifier = settings.Identifier ?? "Task",
                Started = DateTime.Now,
                State = "Running"
            };

            // The check and the insert happen under one lock, so two concurrent calls with the
            // same identifier can't both pass.
            lock (startLock)
            {
                if (settings.UniqueExecution && running.Values.Any(t => t.Identifier == model.Identifier))
                {
                    Logger?.LogInformation("Task {Identifier} is already running; this run is skipped", model.Identifier);
                    // A skipped run gives a completed false and never enters history.
                    return Task.FromResult(false);
                }
                running[model.Id] = model;
            }

            // LongRunning gives the action its own thread instead of a thread-pool one. The task's
            // result is true once the run has ended, even when the action threw.
            return Task.Factory.StartNew(() => Run(settings, model), TaskCreationOptions.LongRunning);
        }

        protected virtual bool Run(CmsMonitorExecutionSettings settings, CmsMonitorTaskModel model)
        {
            try
            {
                settings.Action();
                model.State = "Done";
            }
            catch (Exception ex)
            {
                model.State = "Error";
                model.Error = ex.Message;
                Logger?.LogWarning(ex, "Task {Identifier} failed", model.Identifier);
                // An error handler that throws is only logged, so the finally block still records
                // the run.
                try
                {
                    settings.Error?.Invoke(ex);
                }
                catch (Exception errorEx)
                {
                    Logger?.LogError(errorEx, "Error handler of task {Identifier} failed", model.Identifier);
                }
            }
            finally
            {
                model.Finished = DateTime.Now;
                // Removal comes before the history entry, so for a moment the run appears in
                // neither list.
                running.TryRemove(model.Id, out _);
                lock (history)
                {
                    history.AddFirst(model);
                    // Trimming from the tail drops the oldest finished runs: with 50 entries, the
                    // 51st finished run pushes out the earliest.
                    while (history.Count > HistorySize)
                        history.RemoveLast();
                }
            }
            return true;
        }

        public virtual List<CmsMonitorTaskModel> Overview()
        {
            // Running tasks come first, latest start first, then history, latest finished first.
            // The models are shared, not copied, so a State can still change after Overview
            // returns.
            var list = running.Values.OrderByDescending(t => t.Started).ToList();
            lock (history)
            {
                list.AddRange(history);
            }
            return list;
        }
    }
}
