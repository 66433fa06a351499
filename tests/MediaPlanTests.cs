using System;
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Modules.ClientInterface.Schedule;
using Xunit;
using Interval = Lorvalor.Client.Configuration.Types.TimeIntervalDefinition.TimeIntervalBaseType;

namespace Lorvalor.Client.Modules.ClientInterface.Tests
{
    public class MediaPlanTests
    {
        /// <summary>
        /// Asks a playlist's media-plan rule about a given moment.
        /// </summary>
        private class PlanProbe : SequencePlaylist<Item>
        {
            public PlanProbe() : base(new SequencePlaylistSettings<Item>()) { }

            public bool Allows(MediaPlan plan, string date) => AllowedByMediaPlan(plan, DateTime.Parse(date));

            public DateTime Next(MediaPlan plan, string date) => NextScheduleDateTime(plan, DateTime.Parse(date));

            public DateTime Next(List<MediaPlan> plans) => NextScheduleDateTime(plans);
        }

        // 2026-03-01 is a Sunday; every plan starts at 10:00 and, repeated, lasts an hour.
        private static MediaPlan Plan(Interval? type = null, int every = 1, string repeats = "NO",
            List<WeekDay> days = null, WeekDay? day = null, int? dayOrder = null) =>
            new MediaPlan
            {
                StartDate = new DateTime(2026, 3, 1, 10, 0, 0),
                EndDate = new DateTime(2026, type == null ? 3 : 12, 1, 18, 0, 0),
                EventLength = TimeSpan.FromHours(1),
                IntervalDefinition = type == null ? null : new TimeIntervalDefinition
                {
                    Type = type.Value, IntervalCount = every, ExtraInfo = repeats, AffectedDays = days, Day = day, DayOrderNumber = dayOrder
                }
            };

        public static IEnumerable<object[]> Cases()
        {
            // one-off: from its start to its end
            yield return new object[] { Plan(), "2026-03-01 12:00", true };
            yield return new object[] { Plan(), "2026-03-01 09:00", false };
            yield return new object[] { Plan(), "2026-03-01 19:00", false };
            // every second day, 10:00 to 11:00
            yield return new object[] { Plan(Interval.Day, 2), "2026-03-03 10:30", true };
            yield return new object[] { Plan(Interval.Day, 2), "2026-03-03 11:30", false };
            yield return new object[] { Plan(Interval.Day, 2), "2026-03-04 10:30", false };
            // weekly on Wednesdays
            yield return new object[] { Plan(Interval.Week, days: new List<WeekDay> { WeekDay.Wednesday }), "2026-03-11 10:30", true };
            yield return new object[] { Plan(Interval.Week, days: new List<WeekDay> { WeekDay.Wednesday }), "2026-03-10 10:30", false };
            // monthly on the second Tuesday: 14 April 2026, not the 7th
            yield return new object[] { Plan(Interval.Month, day: WeekDay.Tuesday, dayOrder: 2), "2026-04-14 10:30", true };
            yield return new object[] { Plan(Interval.Month, day: WeekDay.Tuesday, dayOrder: 2), "2026-04-07 10:30", false };
            // monthly on the fifth Tuesday: April 2026 has four
            yield return new object[] { Plan(Interval.Month, day: WeekDay.Tuesday, dayOrder: 5), "2026-04-14 10:30", false };
            // repeated three times: 1, 2 and 3 March, or weeks of 1, 8 and 15 March
            yield return new object[] { Plan(Interval.Day, repeats: "3"), "2026-03-03 10:30", true };
            yield return new object[] { Plan(Interval.Day, repeats: "3"), "2026-03-04 10:30", false };
            yield return new object[] { Plan(Interval.Day, repeats: null), "2026-03-04 10:30", true };
            yield return new object[] { Plan(Interval.Week, repeats: "3", days: new List<WeekDay> { WeekDay.Sunday }), "2026-03-22 10:30", false };
        }

        [Theory]
        [MemberData(nameof(Cases))]
        public void WindowsOfMediaPlans(MediaPlan plan, string date, bool allowed)
        {
            Assert.Equal(allowed, new PlanProbe().Allows(plan, date));
        }

        public static IEnumerable<object[]> NextCases()
        {
            var wednesdays = new List<WeekDay> { WeekDay.Wednesday };
            // every second day: from an off day to the next event, within an event, before an event
            yield return new object[] { Plan(Interval.Day, 2), "2026-03-02 12:00", "2026-03-03 10:00" };
            yield return new object[] { Plan(Interval.Day, 2), "2026-03-03 10:30", "2026-03-03 10:30" };
            yield return new object[] { Plan(Interval.Day, 2, repeats: null), "2026-03-05 09:00", "2026-03-05 10:00" };
            // weekly: from a day that is not affected, past the slot of one affected day, in a week
            // that is not of the interval, and past the repeat count
            yield return new object[] { Plan(Interval.Week, days: wednesdays), "2026-03-09 12:00", "2026-03-11 10:00" };
            yield return new object[] { Plan(Interval.Week, days: new List<WeekDay> { WeekDay.Wednesday, WeekDay.Friday }), "2026-03-11 12:00", "2026-03-13 10:00" };
            yield return new object[] { Plan(Interval.Week, 2, days: wednesdays), "2026-03-09 12:00", "2026-03-18 10:00" };
            yield return new object[] { Plan(Interval.Week, repeats: "3", days: wednesdays), "2026-03-25 12:00", "0001-01-01 00:00" };
            // monthly on the fifth Tuesday: not in April, so not before May
            yield return new object[] { Plan(Interval.Month, day: WeekDay.Tuesday, dayOrder: 5), "2026-04-14 10:30", "2026-05-01 00:00" };
        }

        [Theory]
        [MemberData(nameof(NextCases))]
        public void NextScheduleTimesOfMediaPlans(MediaPlan plan, string date, string next)
        {
            Assert.Equal(DateTime.Parse(next), new PlanProbe().Next(plan, date));
        }

        [Fact]
        public void NextScheduleTimeOfPlansPassesOverChildPlans()
        {
            var tomorrow = DateTime.Now.Date.AddDays(1);
            var child = new MediaPlan { StartDate = tomorrow, EndDate = tomorrow.AddDays(1), ParentMediaPlan = Plan() };

            Assert.Equal(tomorrow.AddHours(1), new PlanProbe().Next(new List<MediaPlan> { child, new MediaPlan { StartDate = tomorrow.AddHours(1), EndDate = tomorrow.AddDays(1) } }));
        }
    }
}
