/*
 * Delivers recorded entity mutations to the handlers of a MutationHandlerContainer, either from
 * the background thread that Start creates or from direct calls to ProcessMutations. Every pass
 * holds processLock, so a pass and Start never overlap. Each pass collapses repeated mutations of
 * one entity to the newest row and hands them on inside a single scoped system-account request
 * context. It then stamps DateProcessed on every row it read. Dispose, also registered on
 * application stopping, ends the loop once a running pass has finished. CreateSearchIndex runs on
 * the caller's thread and does not take processLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.TrackMutations
{
    /// <summary>
    /// Hands the recorded mutations to the handlers of the container. A background thread reads
    /// the unprocessed mutation rows every Interval, or at once when woken through Set(), offers
    /// each to every handler and marks it processed.
    /// </summary>
    public class MutationTracker<TContainer> : IMutationHandlerWaitHandler, IDisposable
        where TContainer : MutationHandlerContainer
    {
        /// <summary>
        /// Longest wait between two passes; Set can shorten it.
        /// </summary>
        public static readonly TimeSpan Interval = TimeSpan.FromSeconds(30);

        public readonly TContainer Container;
        protected readonly IServiceScopeFactory ServiceScopeFactory;
        protected readonly ILogger Logger;
        /// <summary>
        /// Auto-reset, so several Set calls made while a pass runs collapse into one early wake-up,
        /// and the signal clears as the waiting thread is released.
        /// </summary>
        private readonly AutoResetEvent wake = new AutoResetEvent(false);
        /// <summary>
        /// Serializes Start and every ProcessMutations call, so a direct call and the background
        /// pass never read and mark the same rows at the same time.
        /// </summary>
        private readonly object processLock = new object();
        private Thread thread;
        /// <summary>
        /// Marked volatile so the loop thread sees the value that Dispose writes from another
        /// thread.
        /// </summary>
        private volatile bool stopped;

        public MutationTracker(TContainer container, IServiceScopeFactory serviceScopeFactory, ILogger<MutationTracker<TContainer>> logger, IHostApplicationLifetime lifetime = null)
        {
            Container = container;
            ServiceScopeFactory = serviceScopeFactory;
            Logger = logger;
            // Only when a host lifetime is passed does application stopping dispose the tracker;
            // otherwise Dispose is left to the owner.
            lifetime?.ApplicationStopping.Register(Dispose);
        }

        /// <summary>
        /// Starts the background thread; later calls do nothing.
        /// </summary>
        public virtual void Start()
        {
            lock (processLock)
            {
                // After Dispose, stopped is true and no thread is created, so a disposed tracker
                // cannot be started again.
                if (thread != null || stopped)
                    return;
                thread = new Thread(Loop) { IsBackground = true, Name = "MutationTracker" };
                thread.Start();
            }
        }

        public virtual void Set()
        {
            wake.Set();
        }

        private void Loop()
        {
            while (!stopped)
            {
                // The wait comes first, so the first pass runs one Interval after Start unless Set
                // is called earlier. The result is ignored because a timeout and a wake-up both
                // lead to a pass.
                wake.WaitOne(Interval);
                // Checked again after waking, so the wake-up sent by Dispose ends the loop without
                // running another pass.
                if (stopped)
                    break;
                try
                {
                    ProcessMutations();
                }
                catch (Exception ex)
                {
                    // Any failure of a whole pass, such as a database error, is only logged and
                    // the loop keeps running; rows not yet marked processed are read again on the
                    // next pass.
                    Logger?.LogError(ex, "Processing mutations failed");
                }
            }
        }

        /// <summary>
        /// One pass over the unprocessed mutations, oldest first; returns the rows read. Of several
        /// mutations of one entity only the latest is handed on.
        /// </summary>
        public virtual int ProcessMutations()
        {
            lock (processLock)
            {
                List<TrackMutationsEntity> rows;
                using (var entityHelper = EntityHelper.Create())
                {
                    // Reads every unprocessed row in Id order; the grouping below depends on that
                    // order.
                    rows = entityHelper.FetchCollection<TrackMutationsEntity>(new Query(TrackMutationsFields.Table)
                        .AddCondition(TrackMutationsFields.DateProcessed == null)
                        .AddOrder(TrackMutationsFields.Id));
                }
                if (rows.Count == 0)
                    return 0;

                var handlers = Container.Handlers;
                // GroupBy keeps the source order inside each group, so Last is the row with the
                // highest Id. Example: rows 5 and 6 for the same source and entity, plus row 7 for
                // another entity, hand on 6 and then 7.
                var latest = rows.GroupBy(r => new { r.FkSource, r.FkMutation }).Select(g => g.Last()).OrderBy(r => r.Id);

                // One DI scope and one request context serve all handlers and all mutations of
                // this pass.
                using (var scope = ServiceScopeFactory.CreateScope())
                using (var requestContext = scope.CreateLocalRequestSystemAccountContext())
                {
                    foreach (var row in latest)
                    {
                        // A null FkMutation is handed on as 0, and a null TypeOfMutation as
                        // Update.
                        var mutation = new TrackMutationModel()
                        {
                            Id = row.Id,
                            FkSource = row.FkSource,
                            FkMutation = row.FkMutation.GetValueOrDefault(),
                            TypeOfMutation = row.TypeOfMutation.GetValueOrDefault(TypeOfMutation.Update),
                            FkAccount = row.FkAccount,
                            DateCreated = row.DateCreated
                        };
                        foreach (var handler in handlers)
                        {
                            // A failing handler is logged, and the other handlers and later
                            // mutations still run.
                            try
                            {
                                handler.HandleMutation(requestContext, mutation);
                            }
                            catch (Exception ex)
                            {
                                Logger?.LogError(ex, "Mutation {Id} failed in {Handler}", row.Id, handler.GetType().Name);
                            }
                        }
                    }
                }

                using (var entityHelper = EntityHelper.Create())
                {
                    // Marks every row that was read with the local time. This includes older
                    // duplicates that were not handed on and mutations a handler threw on, so
                    // those are not offered again.
                    entityHelper.UpdateDirect(new TrackMutationsEntity() { DateProcessed = DateTime.Now }, TrackMutationsFields.Id == rows.Select(r => r.Id).ToList());
                }
                // Counts rows read, not rows handed on: the example above returns 3.
                return rows.Count;
            }
        }

        /// <summary>
        /// Rebuilds what every handler keeps (the search indexes) from the stored data, now, on
        /// the caller's thread. A failing handler does not stop the others; their exceptions are
        /// thrown together at the end.
        /// </summary>
        public virtual void CreateSearchIndex()
        {
            // Failures are collected so that every handler gets its turn before anything is
            // thrown.
            var errors = new List<Exception>();
            using (var scope = ServiceScopeFactory.CreateScope())
            using (var requestContext = scope.CreateLocalRequestSystemAccountContext())
            {
                foreach (var handler in Container.Handlers)
                {
                    Logger?.LogInformation("Recreating {Handler}", handler.GetType().Name);
                    try
                    {
                        handler.RecreateFull(requestContext);
                    }
                    catch (Exception ex)
                    {
                        Logger?.LogError(ex, "Recreating {Handler} failed", handler.GetType().Name);
                        errors.Add(ex);
                    }
                }
            }
            if (errors.Count == 1)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors.Count > 1)
                throw new AggregateException("Recreating the search indexes failed", errors);
        }

        public void Dispose()
        {
            // The loop notices the flag after the wake-up; a pass that is already running finishes
            // first.
            stopped = true;
            wake.Set();
        }
    }
}
