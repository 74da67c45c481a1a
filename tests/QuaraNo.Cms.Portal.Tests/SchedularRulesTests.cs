/*
 * Checks the scheduler's timing rules without a database or a clock. Schedule builds an instance
 * model from a term, a quantity, a last run, a catch-up mode and limit windows. Each test passes
 * that model, with a fixed now, to CmsSchedular.DueMoments, LatestDueMoment or Next, or asks a
 * limit's Allows directly. DueMoments returns the moments to run now: which ones depends on the
 * catch-up mode, and a moment is held back while no limit window is open. The cases cover a first
 * run, intervals, zero quantity, windows over midnight, several limits, an outage and the cap on
 * catch-up runs.
 */
using System;
using System.Collections.Generic;
using QuaraNo.Cms.Threading;
using QuaraNo.Common.Schedular;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests.Infra
{
    public class SchedularRulesTests
    {
        /// <summary>
        /// Id is always 1 and catch-up stays null unless given; the limits are copied into a new
        /// list, so each call gets its own.
        /// </summary>
        private static CmsSchedularInstanceModel Schedule(SchedularTerm term, uint quantity, DateTime? lastRunOn, SchedularCatchup? catchup = null, params CmsSchedularLimitModel[] limits)
        {
            return new CmsSchedularInstanceModel()
            {
                Id = 1,
                Term = term,
                Quantity = quantity,
                LastRunOn = lastRunOn,
                Catchup = catchup,
                Limits = new List<CmsSchedularLimitModel>(limits)
            };
        }

        [Fact]
        public void NeverRunScheduleRunsNow()
        {
            // With no last run, the only due moment is the current time itself.
            var now = new DateTime(2024, 3, 4, 10, 0, 0);
            Assert.Equal(new[] { now }, CmsSchedular.DueMoments(Schedule(SchedularTerm.Hour, 1, null), now));
        }

        [Fact]
        public void RunsWhenTheIntervalHasPassed()
        {
            var last = new DateTime(2024, 3, 4, 10, 0, 0);
            // With a two-hour interval, nothing is due after 119 minutes; after 121 minutes the
            // returned moment is last plus two hours, not the current time.
            Assert.Empty(CmsSchedular.DueMoments(Schedule(SchedularTerm.Hour, 2, last), last.AddMinutes(119)));
            Assert.Equal(new[] { last.AddHours(2) }, CmsSchedular.DueMoments(Schedule(SchedularTerm.Hour, 2, last), last.AddMinutes(121)));
        }

        [Fact]
        public void QuantityZeroCountsAsOne()
        {
            // Quantity 0 steps one day, from 30 to 31 January; one month from 29 January lands on
            // 29 February of the leap year 2024; two weeks from 1 January is 15 January.
            Assert.Equal(new DateTime(2024, 1, 31), CmsSchedular.Next(new DateTime(2024, 1, 30), SchedularTerm.Day, 0));
            Assert.Equal(new DateTime(2024, 2, 29), CmsSchedular.Next(new DateTime(2024, 1, 29), SchedularTerm.Month, 1));
            Assert.Equal(new DateTime(2024, 1, 15), CmsSchedular.Next(new DateTime(2024, 1, 1), SchedularTerm.Week, 2));
        }

        [Fact]
        public void LimitWindowOnDayAndTime()
        {
            // 4 March 2024 is a Monday; the window runs from 02:00 up to 04:00, with the start
            // inclusive.
            var limit = new CmsSchedularLimitModel() { Day = DayOfWeek.Monday, TimeStart = TimeSpan.FromHours(2), TimeEnd = TimeSpan.FromHours(4) };
            Assert.True(limit.Allows(new DateTime(2024, 3, 4, 2, 0, 0)));    // Monday 02:00
            Assert.True(limit.Allows(new DateTime(2024, 3, 4, 3, 59, 0)));
            Assert.False(limit.Allows(new DateTime(2024, 3, 4, 4, 0, 0)));   // end is exclusive
            Assert.False(limit.Allows(new DateTime(2024, 3, 4, 1, 59, 0)));
            Assert.False(limit.Allows(new DateTime(2024, 3, 5, 3, 0, 0)));   // Tuesday
        }

        [Fact]
        public void LimitWindowOverMidnightAndOpenEnds()
        {
            // A start after the end wraps over midnight: 23:00, and 01:00 on the next day, are
            // inside, and noon is not.
            var night = new CmsSchedularLimitModel() { TimeStart = TimeSpan.FromHours(22), TimeEnd = TimeSpan.FromHours(2) };
            Assert.True(night.Allows(new DateTime(2024, 3, 4, 23, 0, 0)));
            Assert.True(night.Allows(new DateTime(2024, 3, 5, 1, 0, 0)));
            Assert.False(night.Allows(new DateTime(2024, 3, 5, 12, 0, 0)));

            // With no end, the window is open from noon to the end of the day; a limit with no
            // fields set allows any time.
            var fromNoon = new CmsSchedularLimitModel() { TimeStart = TimeSpan.FromHours(12) };
            Assert.True(fromNoon.Allows(new DateTime(2024, 3, 5, 23, 59, 0)));
            Assert.False(fromNoon.Allows(new DateTime(2024, 3, 5, 11, 0, 0)));

            Assert.True(new CmsSchedularLimitModel().Allows(new DateTime(2024, 3, 5, 11, 0, 0)));
        }

        [Fact]
        public void DueMomentWaitsForItsWindow()
        {
            // Daily at 01:00, allowed only 02:00-04:00: the 01:00 moment waits and runs at 02:00.
            var window = new CmsSchedularLimitModel() { TimeStart = TimeSpan.FromHours(2), TimeEnd = TimeSpan.FromHours(4) };
            // The last run was 01:00 on 3 March, so the next moment is 01:00 on 4 March.
            var schedule = Schedule(SchedularTerm.Day, 1, new DateTime(2024, 3, 3, 1, 0, 0), SchedularCatchup.Skip, window);

            Assert.Empty(CmsSchedular.DueMoments(schedule, new DateTime(2024, 3, 4, 1, 30, 0)));
            Assert.Equal(new[] { new DateTime(2024, 3, 4, 1, 0, 0) }, CmsSchedular.DueMoments(schedule, new DateTime(2024, 3, 4, 2, 0, 0)));
            // At 02:02 the moment is still returned under Skip, so a delay caused by a closed
            // window does not count as a missed moment.
            Assert.Equal(new[] { new DateTime(2024, 3, 4, 1, 0, 0) }, CmsSchedular.DueMoments(schedule, new DateTime(2024, 3, 4, 2, 2, 0)));
        }

        [Fact]
        public void AnyOfSeveralLimitsAllows()
        {
            var monday = new CmsSchedularLimitModel() { Day = DayOfWeek.Monday };
            var friday = new CmsSchedularLimitModel() { Day = DayOfWeek.Friday };
            // Hourly from 09:00 on Monday with catch-up Once; 10:00 on Monday and on Friday falls
            // inside a limit, while on Tuesday moments are overdue but no limit allows them.
            var schedule = Schedule(SchedularTerm.Hour, 1, new DateTime(2024, 3, 4, 9, 0, 0), SchedularCatchup.Once, monday, friday);

            Assert.NotEmpty(CmsSchedular.DueMoments(schedule, new DateTime(2024, 3, 4, 10, 0, 0)));   // Monday
            Assert.Empty(CmsSchedular.DueMoments(schedule, new DateTime(2024, 3, 5, 10, 0, 0)));      // Tuesday
            Assert.NotEmpty(CmsSchedular.DueMoments(schedule, new DateTime(2024, 3, 8, 10, 0, 0)));   // Friday
        }

        [Fact]
        public void CatchupAfterOutage()
        {
            // Hourly, last run 00:00, program down until 05:30: moments 01:00 .. 05:00 are due.
            var last = new DateTime(2024, 3, 4, 0, 0, 0);
            var now = new DateTime(2024, 3, 4, 5, 30, 0);

            // With Skip, nothing runs at 05:30, not even the 05:00 moment, although
            // LatestDueMoment still names 05:00 as the newest moment passed. Once runs only that
            // moment, and All runs all five, 01:00 to 05:00.
            Assert.Empty(CmsSchedular.DueMoments(Schedule(SchedularTerm.Hour, 1, last, SchedularCatchup.Skip), now));
            Assert.Equal(last.AddHours(5), CmsSchedular.LatestDueMoment(Schedule(SchedularTerm.Hour, 1, last, SchedularCatchup.Skip), now));
            Assert.Equal(new[] { last.AddHours(5) }, CmsSchedular.DueMoments(Schedule(SchedularTerm.Hour, 1, last, SchedularCatchup.Once), now));
            Assert.Equal(5, CmsSchedular.DueMoments(Schedule(SchedularTerm.Hour, 1, last, SchedularCatchup.All), now).Count);
        }

        [Fact]
        public void SkipRunsAMomentThatIsOnTime()
        {
            var last = new DateTime(2024, 3, 4, 0, 0, 0);
            // With no catch-up mode set, a moment that is one minute late is still returned.
            Assert.Equal(new[] { last.AddHours(1) }, CmsSchedular.DueMoments(Schedule(SchedularTerm.Hour, 1, last), last.AddHours(1).AddMinutes(1)));
        }

        [Fact]
        public void CatchupAllIsCapped()
        {
            var last = new DateTime(2024, 1, 1);
            // A one-minute term over a whole day gives 1440 overdue moments; All returns only
            // MaxCatchupRuns of them, and the last one is the newest, midnight of the next day.
            var due = CmsSchedular.DueMoments(Schedule(SchedularTerm.Minute, 1, last, SchedularCatchup.All), last.AddDays(1));
            Assert.Equal(CmsSchedular.MaxCatchupRuns, due.Count);
            Assert.Equal(last.AddDays(1), due[due.Count - 1]);
        }
    }
}
