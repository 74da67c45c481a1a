using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Logging;
using QuaraNo.Common.Schedular;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Threading
{
    /// <summary>
    /// Runs the saved CmsSchedular rows. Once a minute it loads the active top-level schedules and
    /// runs each one that is due and inside one of its limits, then its children in Prio order,
    /// each with the scheduled moment; LastRunOn then moves on to that moment.
    /// </summary>
    public class CmsSchedular : iCmsSchedular, IDisposable
    {
        /// <summary>
        /// Runs caught up at once at most, so a long outage with catch-up All cannot flood.
        /// </summary>
        public const int MaxCatchupRuns = 100;

        public static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);

        protected readonly IServiceScopeFactory ServiceScopeFactory;
        protected readonly ILogger Logger;
        private readonly Timer timer;
        private int running;
        private bool stopped;

        public CmsSchedular(IServiceScopeFactory serviceScopeFactory, ILogger<CmsSchedular> logger, IHostApplicationLifetime lifetime = null)
        {
            ServiceScopeFactory = serviceScopeFactory;
            Logger = logger;
            timer = new Timer(_ => Tick(), null, TimeSpan.FromSeconds(15), Interval);
            lifetime?.ApplicationStopping.Register(Dispose);
            Logger?.LogInformation("Scheduler started; it checks the schedules every {Interval}", Interval);
        }

        public virtual List<CmsSchedularInstanceModel> HasInstances(Type type)
        {
            if (type == null)
                return null;

            using (var entityHelper = EntityHelper.Create())
            {
                var rows = entityHelper.FetchCollection<CmsSchedularEntity>(CmsSchedularFields.ObjectType == type.FullName);
                var result = new List<CmsSchedularInstanceModel>();
                foreach (var row in rows)
                {
                    var model = ToModel(row);
                    // A child runs on the interval of its parent.
                    if (row.PkId.HasValue)
                    {
                        var parent = entityHelper.FetchEntity<CmsSchedularEntity>(CmsSchedularFields.Id == row.PkId.Value);
                        if (parent == null)
                            continue;
                        model.Term = parent.Term;
                        model.Quantity = parent.Quantity;
                        model.Catchup = parent.Catchup;
                    }
                    if (model.Term.HasValue)
                        result.Add(model);
                }
                return result;
            }
        }

        /// <summary>
        /// One pass; a pass that is still busy makes the next tick skip.
        /// </summary>
        public virtual void Tick()
        {
            if (stopped || Interlocked.Exchange(ref running, 1) == 1)
                return;

            try
            {
                var now = DateTime.Now;
                foreach (var schedule in LoadSchedules())
                {
                    if (stopped)
                        break;
                    RunDue(schedule, now);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Scheduler pass failed");
            }
            finally
            {
                Interlocked.Exchange(ref running, 0);
            }
        }

        /// <summary>
        /// The active top-level schedules with their active children and limits.
        /// </summary>
        protected virtual List<CmsSchedularInstanceModel> LoadSchedules()
        {
            using (var entityHelper = EntityHelper.Create())
            {
                var rows = entityHelper.FetchCollection<CmsSchedularEntity>(CmsSchedularFields.Inactive == null | CmsSchedularFields.Inactive == false);
                var limits = entityHelper.FetchCollection<CmsSchedularLimitEntity>(CmsSchedularLimitFields.FkCmsSchedular != null);

                var parents = rows.Where(r => r.PkId == null).Select(r => ToModel(r)).ToList();
                foreach (var parent in parents)
                {
                    parent.Children = rows.Where(r => r.PkId == parent.Id).OrderBy(r => r.Prio).Select(r => ToModel(r)).ToList();
                    parent.Limits = limits.Where(l => l.FkCmsSchedular == parent.Id)
                        .Select(l => new CmsSchedularLimitModel() { Id = l.Id, Day = l.Day, TimeStart = l.TimeStart, TimeEnd = l.TimeEnd })
                        .ToList();
                }
                return parents;
            }
        }

        protected virtual void RunDue(CmsSchedularInstanceModel schedule, DateTime now)
        {
            var due = DueMoments(schedule, now);
            foreach (var moment in due)
            {
                if (stopped)
                    return;
                Run(schedule, moment);
                schedule.LastRunOn = moment;
                SetLastRunOn(schedule, moment);
            }

            // Skip: missed moments are dropped; the schedule continues from the latest of them.
            var latest = LatestDueMoment(schedule, now);
            if (due.Count == 0 && latest.HasValue && latest != schedule.LastRunOn)
            {
                schedule.LastRunOn = latest;
                SetLastRunOn(schedule, latest.Value);
            }
        }

        /// <summary>
        /// How late a run may start and still count as on time.
        /// </summary>
        public static readonly TimeSpan Grace = TimeSpan.FromMinutes(15);

        /// <summary>
        /// The moments to run now, oldest first. The moments of a schedule are LastRunOn + n ×
        /// (Quantity × Term); a schedule that never ran runs now. While now lies outside all of its
        /// limits nothing runs: due moments wait for the window. A moment is missed when the
        /// schedule could have run it (inside its limits) more than Grace ago. Catch-up Skip runs
        /// the latest due moment unless it was missed (missed ones are dropped), Once runs only the
        /// latest due moment, All runs every due moment (the last MaxCatchupRuns at most).
        /// </summary>
        public static List<DateTime> DueMoments(CmsSchedularInstanceModel schedule, DateTime now)
        {
            var result = new List<DateTime>();
            if (schedule?.Term == null || !IsAllowed(schedule, now))
                return result;

            if (schedule.LastRunOn == null)
            {
                result.Add(now);
                return result;
            }

            var moment = Next(schedule.LastRunOn.Value, schedule.Term.Value, schedule.Quantity);
            while (moment <= now)
            {
                result.Add(moment);
                moment = Next(moment, schedule.Term.Value, schedule.Quantity);
            }
            if (result.Count == 0)
                return result;

            var latest = result[result.Count - 1];
            switch (schedule.Catchup.GetValueOrDefault())
            {
                case SchedularCatchup.All:
                    return result.Count > MaxCatchupRuns ? result.GetRange(result.Count - MaxCatchupRuns, MaxCatchupRuns) : result;
                case SchedularCatchup.Once:
                    return new List<DateTime>() { latest };
                default:
                    return IsMissed(schedule, latest, now) ? new List<DateTime>() : new List<DateTime>() { latest };
            }
        }

        /// <summary>
        /// The latest moment that is due now (inside the limits), or null.
        /// </summary>
        public static DateTime? LatestDueMoment(CmsSchedularInstanceModel schedule, DateTime now)
        {
            if (schedule?.Term == null || schedule.LastRunOn == null || !IsAllowed(schedule, now))
                return null;

            DateTime? latest = null;
            var moment = Next(schedule.LastRunOn.Value, schedule.Term.Value, schedule.Quantity);
            while (moment <= now)
            {
                latest = moment;
                moment = Next(moment, schedule.Term.Value, schedule.Quantity);
            }
            return latest;
        }

        /// <summary>
        /// True when the limits allow a run at that moment (no limits: always).
        /// </summary>
        public static bool IsAllowed(CmsSchedularInstanceModel schedule, DateTime moment)
        {
            return schedule.Limits.IsEmpty() || schedule.Limits.Any(l => l.Allows(moment));
        }

        /// <summary>
        /// True when the schedule could have run the moment (inside its limits) before now - Grace.
        /// </summary>
        public static bool IsMissed(CmsSchedularInstanceModel schedule, DateTime moment, DateTime now)
        {
            var until = now - Grace;
            if (moment >= until)
                return false;
            if (schedule.Limits.IsEmpty())
                return true;

            // Limits repeat every week, so a week and a day of minutes covers every window.
            var end = until - moment > TimeSpan.FromDays(8) ? moment.AddDays(8) : until;
            for (var t = moment; t < end; t = t.AddMinutes(1))
            {
                if (IsAllowed(schedule, t))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The moment one interval after the given one; a quantity of 0 or none counts as 1.
        /// </summary>
        public static DateTime Next(DateTime moment, SchedularTerm term, uint? quantity)
        {
            int n = (int)Math.Max(1, quantity.GetValueOrDefault());
            return term switch
            {
                SchedularTerm.Minute => moment.AddMinutes(n),
                SchedularTerm.Hour => moment.AddHours(n),
                SchedularTerm.Day => moment.AddDays(n),
                SchedularTerm.Week => moment.AddDays(7 * n),
                SchedularTerm.Month => moment.AddMonths(n),
                SchedularTerm.Year => moment.AddYears(n),
                _ => throw new ArgumentOutOfRangeException(nameof(term))
            };
        }

        /// <summary>
        /// Runs the schedule and then its children, each in its own scope; a failing job is logged
        /// and does not stop the ones after it.
        /// </summary>
        protected virtual void Run(CmsSchedularInstanceModel schedule, DateTime moment)
        {
            RunOne(schedule, schedule.FkDomain, moment);
            foreach (var child in schedule.Children)
                RunOne(child, schedule.FkDomain, moment);
        }

        protected virtual void RunOne(CmsSchedularInstanceModel schedule, uint? fkDomain, DateTime moment)
        {
            try
            {
                var type = ResolveInstanceType(schedule.ObjectType)
                    ?? throw new Exception($"Schedular type {schedule.ObjectType} not found");

                using (var scope = ServiceScopeFactory.CreateScope())
                using (var requestContext = scope.CreateLocalRequestSystemAccountContext())
                {
                    if (fkDomain.HasValue)
                    {
                        using (var entityHelper = EntityHelper.Create())
                        {
                            var domain = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == fkDomain.Value);
                            if (domain != null && domain.IsExisting)
                                requestContext.Domain = domain;
                        }
                    }
                    requestContext.Storage(schedule);

                    var instance = (CmsSchedularInstance)ActivatorUtilities.CreateInstance(scope.ServiceProvider, type);
                    Logger?.LogInformation("Schedule {Id} runs {Type} for {Moment}", schedule.Id, schedule.ObjectType, moment);
                    instance.Execute(requestContext, moment);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Schedule {Id} ({Type}) failed", schedule.Id, schedule.ObjectType);
                using (var scope = ServiceScopeFactory.CreateScope())
                {
                    scope.ServiceProvider.GetService<ApplicationLogging>()?.Log("Schedular", ex);
                }
            }
        }

        /// <summary>
        /// A loaded class with that full name that implements CmsSchedularInstance, or null.
        /// </summary>
        public static Type ResolveInstanceType(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
                return null;

            return QuaraNo.Common.Types.FindTypesWithInterface(typeof(CmsSchedularInstance))
                .FirstOrDefault(t => t.FullName == fullName.Trim());
        }

        protected virtual void SetLastRunOn(CmsSchedularInstanceModel schedule, DateTime moment)
        {
            var ids = new List<uint>() { schedule.Id };
            ids.AddRange(schedule.Children.Select(c => c.Id));

            using (var entityHelper = EntityHelper.Create())
            {
                entityHelper.UpdateDirect(new CmsSchedularEntity() { LastRunOn = moment }, CmsSchedularFields.Id == ids);
            }
        }

        protected static CmsSchedularInstanceModel ToModel(CmsSchedularEntity entity)
        {
            return new CmsSchedularInstanceModel()
            {
                Id = entity.Id,
                FkDomain = entity.FkDomain,
                Term = entity.Term,
                Quantity = entity.Quantity,
                Catchup = entity.Catchup,
                LastRunOn = entity.LastRunOn,
                ObjectType = entity.Objecttype,
                Parameters = entity.Parameters
            };
        }

        public void Dispose()
        {
            stopped = true;
            timer.Dispose();
        }
    }
}
