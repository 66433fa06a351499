using System;
using System.Collections.Generic;

namespace Lorvalor.Client.Configuration.Types
{
    /// <summary>
    /// When content may play: from StartDate to EndDate, or, with an IntervalDefinition, for
    /// EventLength from StartDate's time of day on the days that it defines. A plan with a
    /// ParentMediaPlan and no interval is an exception window of its parent: nothing plays in it.
    /// </summary>
    public class MediaPlan
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public TimeSpan? EventLength { get; set; }

        public MediaPlan ParentMediaPlan { get; set; }

        public TimeIntervalDefinition IntervalDefinition { get; set; }
    }

    /// <summary>
    /// A repetition of a media plan: every IntervalCount days, weeks (on AffectedDays) or months
    /// (on the DayOrderNumber-th Day); ExtraInfo is how many times it repeats, "NO" or empty for
    /// no limit.
    /// </summary>
    public class TimeIntervalDefinition
    {
        public enum TimeIntervalBaseType
        {
            Day,
            Week,
            Month
        }

        public TimeIntervalBaseType Type { get; set; }

        public int IntervalCount { get; set; } = 1;

        public string ExtraInfo { get; set; } = "NO";

        public List<WeekDay> AffectedDays { get; set; } = new List<WeekDay>();

        public WeekDay? Day { get; set; }

        public int? DayOrderNumber { get; set; }
    }

    public enum WeekDay
    {
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}
