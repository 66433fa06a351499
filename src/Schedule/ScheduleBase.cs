/*
 * Base for schedules that copies the common settings and decides, from media plans, whether
 * content may play at a given moment and when it next may. A plan is a start and end date,
 * optionally repeated daily or weekly every IntervalCount units, or monthly on the nth weekday,
 * with a window of EventLength from the start's time of day. A numeric ExtraInfo other than "NO"
 * stops the repetition once that many intervals have passed. AllowedByMediaPlan answers yes or no
 * for a moment; NextScheduleDateTime returns that moment when it is inside a window and otherwise
 * the next window start, using default(DateTime) for no answer. Plans with a ParentMediaPlan are
 * handled separately in both.
 */
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Configuration.Utils;
using System;
using System.Linq;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public abstract class ScheduleBase<T> where T : IContentSettings
    {
        public string Id { get; protected set; }
        public string Name { get; protected set; }

        public FadingSettings Fading { get; protected set; }
        public List<string> Tags { get; protected set; }
        public List<MediaPlan> MediaPlan { get; protected set; }

        public PlayLength Length { get; protected set; }

        public double Transparency { get; protected set; }
        public double Volume { get; protected set; }

        public StaticContentSettings<T> StaticContent { get; protected set; }

        #region Ctors

        public ScheduleBase(ScheduleSettings<T> settings)
        {
            Id = settings.Id;
            Name = settings.Name;

            Fading = settings.Fading;
            Tags = settings.Tags;
            MediaPlan = settings.MediaPlan;

            Length = settings.Length;

            Transparency = settings.Transparency;
            Volume = settings.Volume;

            StaticContent = settings.StaticContent;
        }

        #endregion Ctors


        protected bool AllowedByMediaPlan(List<MediaPlan> plans)
        {
            // A null or empty plan list puts no restriction on play; otherwise one plan allowing
            // the current moment is enough.
            if (plans == null || plans.Count == 0)
            {
                return true;
            }
            return plans.Any(p => AllowedByMediaPlan(p));
        }

        protected bool AllowedByMediaPlan(MediaPlan plan)
        {
            return AllowedByMediaPlan(plan, DateTime.Now);
        }

        /// <summary>
        /// Boundaries are strict throughout: a moment equal to a window's start or end is not
        /// allowed.
        /// </summary>
        protected bool AllowedByMediaPlan(MediaPlan plan, DateTime date)
        {
            if (plan == null)
            {
                return true;
            }

            // A child plan without an interval allows every moment outside its own start–end
            // window and refuses the moments inside it.
            if (plan.ParentMediaPlan != null && plan.IntervalDefinition == null)
            {
                return !(plan.StartDate < date && plan.EndDate > date);
            }

            // A StartDate still ahead refuses play; with a null StartDate the lifted comparison is
            // false and the checks go on.
            if (plan.StartDate > date)
                return false;

            // Without an interval the plan is one window from StartDate to EndDate; a null on
            // either side makes the comparison false and refuses play.
            if (plan.IntervalDefinition == null)
            {
                if (plan.StartDate < date)
                    if (plan.EndDate > date)
                        return true;
                return false;
            }

            if (plan.IntervalDefinition.Type == TimeIntervalDefinition.TimeIntervalBaseType.Day) /* DAILY */
            {
                // Days are counted with their time of day, so rem is the whole number of days
                // since the start modulo IntervalCount, and count is the whole intervals passed.
                // Start Monday 08:00, IntervalCount 2, date Wednesday 09:00: 2.04 days, rem 0,
                // count 1.
                var diffTotalDays = (date - plan.StartDate.Value).TotalDays;
                var count = (int)(diffTotalDays / plan.IntervalDefinition.IntervalCount);
                var rem = (int)diffTotalDays % plan.IntervalDefinition.IntervalCount;
                if (rem == 0)
                {
                    // A numeric ExtraInfo limits the repetitions: with "3", intervals 0 to 2 can
                    // play and play is refused from count 3 on; null, empty or "NO" sets no limit.
                    if (plan.IntervalDefinition.ExtraInfo != null && !plan.IntervalDefinition.ExtraInfo.ToUpper().Equals("NO") && !plan.IntervalDefinition.ExtraInfo.Equals(string.Empty)
                        && count >= int.Parse(plan.IntervalDefinition.ExtraInfo)) return false;

                    // The window is rebuilt on the date's own day at the start's time of day and
                    // lasts EventLength; with 08:00 and two hours, 09:00 is allowed and 10:00 is
                    // not.
                    var needDateTime = new DateTime(
                        date.Year,
                        date.Month,
                        date.Day,
                        plan.StartDate.Value.Hour,
                        plan.StartDate.Value.Minute,
                        plan.StartDate.Value.Second);
                    var needDateTimeEnd = needDateTime.AddSeconds(plan.EventLength.Value.TotalSeconds);
                    return (needDateTime < date) && (needDateTimeEnd > date);
                }
            }
            else if (plan.IntervalDefinition.Type == TimeIntervalDefinition.TimeIntervalBaseType.Week) /* WEEKLY */
            {
                // Weeks are 7-day blocks counted from StartDate, not calendar weeks; 15 days after
                // the start falls in week 2, so IntervalCount 2 gives rem 0 and count 1.
                var count = (int)((date - plan.StartDate.Value).TotalDays / 7) / plan.IntervalDefinition.IntervalCount;
                var rem = (int)((date - plan.StartDate.Value).TotalDays / 7) % plan.IntervalDefinition.IntervalCount;
                if (rem == 0)
                {
                    if ((plan.IntervalDefinition.ExtraInfo != null && plan.IntervalDefinition.ExtraInfo != string.Empty
                         && plan.IntervalDefinition.ExtraInfo.ToUpper() != "NO" && count >= int.Parse(plan.IntervalDefinition.ExtraInfo)))
                        return false;

                    var isAffectedDay = false;
                    // Within a week of the interval, only the affected weekdays open a window at
                    // the start's time of day.
                    plan.IntervalDefinition.AffectedDays.ForEach((day) =>
                    {
                        if (date.DayOfWeek == day.ToDayOfWeek())
                        {
                            isAffectedDay = true;
                        }
                    });

                    if (isAffectedDay)
                    {
                        var needDateTime = new DateTime(
                            date.Year,
                            date.Month,
                            date.Day,
                            plan.StartDate.Value.Hour,
                            plan.StartDate.Value.Minute,
                            plan.StartDate.Value.Second);
                        var needDateTimeEnd = needDateTime.AddSeconds(plan.EventLength.Value.TotalSeconds);
                        return (needDateTime < date) && (needDateTimeEnd > date);
                    }
                }
            }
            else if (plan.IntervalDefinition.Type == TimeIntervalDefinition.TimeIntervalBaseType.Month) /* MONTHLY */
            {
                // GetMonthsDifference supplies the month count from the start; count and rem
                // follow from it as in the daily case.
                var diff = plan.StartDate.Value.GetMonthsDifference(date);
                var count = diff / plan.IntervalDefinition.IntervalCount;
                var rem = diff % plan.IntervalDefinition.IntervalCount;
                if (rem == 0)
                {
                    if ((plan.IntervalDefinition.ExtraInfo != null && plan.IntervalDefinition.ExtraInfo != string.Empty
                        && plan.IntervalDefinition.ExtraInfo.ToUpper() != "NO" && count >= int.Parse(plan.IntervalDefinition.ExtraInfo)))
                        return false;
                    // Only plans naming both a weekday and its order within the month can be
                    // allowed; the others fall through to false.
                    if (plan.IntervalDefinition.Day != null)
                    {
                        if (plan.IntervalDefinition.DayOrderNumber != null)
                        {
                            int day = (int)plan.IntervalDefinition.Day;
                            int number = (int)plan.IntervalDefinition.DayOrderNumber;
                            int counter = 0;
                            var needDateTime = plan.StartDate.Value;
                            var needDateTimeEnd = needDateTime;
                            // Scans the date's month for the number-th day whose ToWeekDay value
                            // equals Day, for example the second such day when DayOrderNumber is
                            // 2.
                            for (int i = 1; i <= DateTime.DaysInMonth(date.Year, date.Month); i++)
                            {
                                var tempDate = new DateTime(date.Year, date.Month, i);
                                if ((int)tempDate.DayOfWeek.ToWeekDay() == day)
                                {
                                    counter++;
                                    if (counter == number)
                                    {
                                        needDateTime = new DateTime(
                                            date.Year,
                                            date.Month,
                                            i,
                                            plan.StartDate.Value.Hour,
                                            plan.StartDate.Value.Minute,
                                            plan.StartDate.Value.Second);
                                        needDateTimeEnd = needDateTime.AddSeconds(plan.EventLength.Value.TotalSeconds);
                                        break;
                                    }
                                }
                            }
                            // When the month has no such day, such as a fifth occurrence in a
                            // month with four, both ends stay at StartDate and the empty window
                            // refuses play.
                            return (needDateTime < date) && (needDateTimeEnd > date);
                        }
                    }
                }
            }

            // Reached by an interval day or week that does not line up, a day that is not
            // affected, a monthly plan without Day and DayOrderNumber, or any other interval type.
            return false;
        }

        protected DateTime NextScheduleDateTime(List<MediaPlan> plans)
        {
            // A child plan, an exhausted plan and one with no next time give the default date: none of them is a next time.
            return plans.Select(p => NextScheduleDateTime(p)).Where(d => d != new DateTime()).DefaultIfEmpty(DateTime.MaxValue).Min();
        }

        protected DateTime NextScheduleDateTime(MediaPlan plan)
        {
            return NextScheduleDateTime(plan, DateTime.Now);
        }

        /// <summary>
        /// Returns date itself when it lies inside a window, otherwise the next window start; a
        /// one-off plan that has passed gives DateTime.MaxValue, and no answer gives
        /// default(DateTime).
        /// </summary>
        protected DateTime NextScheduleDateTime(MediaPlan plan, DateTime date)
        {
            if (plan == null)
            {
                // A null plan restricts nothing, so the moment asked about is already valid.
                return date;
            }

            // Child plans are only weighed by AllowedByMediaPlan; here they give no next time,
            // whatever their dates.
            if (plan.ParentMediaPlan != null)
            {
                return new DateTime();
            }

            if (plan.StartDate > date)
                return plan.StartDate.Value;

            // A one-off plan is either open now, returning date, or has ended or lacks a date,
            // returning MaxValue; a future start was handled above.
            if (plan.IntervalDefinition == null)
            {
                if (plan.StartDate < date)
                    if (plan.EndDate > date)
                    {
                        return date;
                    }
                return DateTime.MaxValue;
            }

            if (plan.IntervalDefinition.Type == TimeIntervalDefinition.TimeIntervalBaseType.Day) /* DAILY */
            {
                // Unlike AllowedByMediaPlan, days are counted on whole dates, so the time of day
                // does not shift rem. Start on day 0, IntervalCount 3, date on day 4: rem is 1,
                // and the else branch gives today at the start time plus 2 days, which is day 6.
                double diffTotalDays = (date.Date - plan.StartDate.Value.Date).TotalDays;
                double count = diffTotalDays / plan.IntervalDefinition.IntervalCount;
                double rem = diffTotalDays % plan.IntervalDefinition.IntervalCount;
                if (rem == 0)
                {
                    if (plan.IntervalDefinition.ExtraInfo != null && !plan.IntervalDefinition.ExtraInfo.ToUpper().Equals("NO") && !plan.IntervalDefinition.ExtraInfo.Equals(string.Empty)
                        && count >= int.Parse(plan.IntervalDefinition.ExtraInfo))
                        return new DateTime();

                    var needDateTime = new DateTime(
                        date.Year,
                        date.Month,
                        date.Day,
                        plan.StartDate.Value.Hour,
                        plan.StartDate.Value.Minute,
                        plan.StartDate.Value.Second);
                    var needDateTimeEnd = needDateTime.AddSeconds(plan.EventLength.Value.TotalSeconds);
                    // On an interval day the result is now when inside the window, today's start
                    // when it is still ahead, or the same time IntervalCount days later once
                    // today's window has passed.
                    if (needDateTime < date && needDateTimeEnd > date)
                        return date;

                    else if (needDateTime > date)
                        return needDateTime;

                    else
                        return needDateTime.AddDays(plan.IntervalDefinition.IntervalCount);
                }
                else
                {
                    var needDateTime = new DateTime(
                        date.Year,
                        date.Month,
                        date.Day,
                        plan.StartDate.Value.Hour,
                        plan.StartDate.Value.Minute,
                        plan.StartDate.Value.Second);
                    return needDateTime.AddDays(plan.IntervalDefinition.IntervalCount - rem);
                }
            }
            else if (plan.IntervalDefinition.Type == TimeIntervalDefinition.TimeIntervalBaseType.Week) /* WEEKLY */
            {
                // Weeks are counted as in AllowedByMediaPlan, with the time of day included.
                var count = (int)((date - plan.StartDate.Value).TotalDays / 7) / plan.IntervalDefinition.IntervalCount;
                double rem = (int)((date - plan.StartDate.Value).TotalDays / 7) % plan.IntervalDefinition.IntervalCount;
                if (rem == 0)
                {
                    // Once the ExtraInfo limit is reached the plan gives the default date and so
                    // drops out of the list overload.
                    if ((plan.IntervalDefinition.ExtraInfo != null && plan.IntervalDefinition.ExtraInfo != string.Empty
                        && plan.IntervalDefinition.ExtraInfo.ToUpper() != "NO" && count >= int.Parse(plan.IntervalDefinition.ExtraInfo)))
                        return new DateTime();

                    var isAffectedDay = false;
                    plan.IntervalDefinition.AffectedDays.ForEach((day) =>
                    {
                        if (date.DayOfWeek == day.ToDayOfWeek())
                        {
                            isAffectedDay = true;
                        }
                    });

                    if (isAffectedDay)
                    {
                        var needDateTime = new DateTime(
                            date.Year,
                            date.Month,
                            date.Day,
                            plan.StartDate.Value.Hour,
                            plan.StartDate.Value.Minute,
                            plan.StartDate.Value.Second);
                        var needDateTimeEnd = needDateTime.AddSeconds(plan.EventLength.Value.TotalSeconds);
                        if (needDateTime < date && needDateTimeEnd > date)
                            return date;

                        else if (needDateTime > date)
                            return needDateTime;

                        else
                            return NextWeeklyDateTime(plan, needDateTime);
                    }
                    // On a day that is not affected in an interval week, the search for the next
                    // affected day starts after date.
                    return NextWeeklyDateTime(plan, date);
                }
                else
                {
                    var needDateTime = new DateTime(
                        date.Year,
                        date.Month,
                        date.Day,
                        plan.StartDate.Value.Hour,
                        plan.StartDate.Value.Minute,
                        plan.StartDate.Value.Second);
                    // Outside an interval week no limit is checked; the next affected day of a
                    // later interval week is searched from today.
                    return NextWeeklyDateTime(plan, needDateTime);
                }
            }
            else if (plan.IntervalDefinition.Type == TimeIntervalDefinition.TimeIntervalBaseType.Month) /* MONTHLY */
            {
                double diff = plan.StartDate.Value.GetMonthsDifference(date);
                double count = diff / plan.IntervalDefinition.IntervalCount;
                double rem = diff % plan.IntervalDefinition.IntervalCount;
                if (rem == 0)
                {
                    if ((plan.IntervalDefinition.ExtraInfo != null && plan.IntervalDefinition.ExtraInfo != string.Empty
                        && plan.IntervalDefinition.ExtraInfo.ToUpper() != "NO" && count >= int.Parse(plan.IntervalDefinition.ExtraInfo)))
                        return new DateTime();
                    if (plan.IntervalDefinition.Day != null)
                    {
                        if (plan.IntervalDefinition.DayOrderNumber != null)
                        {
                            int day = (int)plan.IntervalDefinition.Day;
                            int number = (int)plan.IntervalDefinition.DayOrderNumber;
                            int counter = 0;
                            // A month without the nth day gives the next month's first day.
                            var needDateTime = new DateTime(date.Year, date.Month, 1).AddMonths(1);
                            var needDateTimeEnd = needDateTime;
                            for (int i = 1; i <= DateTime.DaysInMonth(date.Year, date.Month); i++)
                            {
                                var tempDate = new DateTime(date.Year, date.Month, i);
                                if ((int)tempDate.DayOfWeek.ToWeekDay() == day)
                                {
                                    counter++;
                                    if (counter == number)
                                    {
                                        needDateTime = new DateTime(date.Year,
                                            date.Month,
                                            i,
                                            plan.StartDate.Value.Hour,
                                            plan.StartDate.Value.Minute,
                                            plan.StartDate.Value.Second);
                                        needDateTimeEnd = needDateTime.AddSeconds(plan.EventLength.Value.TotalSeconds);
                                        break;
                                    }
                                }
                            }
                            // A fallback date from a missing nth day is later than date, so it is
                            // returned as it is, at midnight; a found day whose window has passed
                            // moves by IntervalCount months, keeping its day of the month.
                            if (needDateTime < date && needDateTimeEnd > date)
                                return date;

                            else if (needDateTime > date)
                                return needDateTime;

                            else
                                return needDateTime.AddMonths(plan.IntervalDefinition.IntervalCount);
                        }
                    }
                }
                else
                {
                    var needDateTime = new DateTime(
                        date.Year,
                        date.Month,
                        date.Day,
                        plan.StartDate.Value.Hour,
                        plan.StartDate.Value.Minute,
                        plan.StartDate.Value.Second);
                    // Off-interval months jump by the months still missing, from today's day of
                    // month at the start's time: IntervalCount 3 with a difference of 1 adds 2
                    // months.
                    return needDateTime.AddMonths((int)(plan.IntervalDefinition.IntervalCount - rem));
                }
            }
            // Other interval types, and monthly plans without Day and DayOrderNumber in an
            // interval month, give the default date.
            return new DateTime();
        }

        /// <summary>
        /// The first day after date's, at the plan's time of day, that lies in a week of the
        /// interval and is one of its affected days; the default date when there is none.
        /// </summary>
        private static DateTime NextWeeklyDateTime(MediaPlan plan, DateTime date)
        {
            // The time of day comes from StartDate, so every candidate day shares it.
            var needDateTime = new DateTime(date.Year, date.Month, date.Day,
                plan.StartDate.Value.Hour, plan.StartDate.Value.Minute, plan.StartDate.Value.Second);
            // At most IntervalCount*7 days ahead are tried, starting the day after date, with
            // weeks counted on whole dates from the start's date. For example, IntervalCount 2, a
            // Monday start, Monday as the affected day and a date on the Tuesday after skips the
            // next week and returns the Monday 14 days after the start.
            for (int i = 1; i <= plan.IntervalDefinition.IntervalCount * 7; i++)
            {
                var day = needDateTime.AddDays(i);
                if ((int)((day.Date - plan.StartDate.Value.Date).TotalDays / 7) % plan.IntervalDefinition.IntervalCount == 0
                    && plan.IntervalDefinition.AffectedDays.Any(d => d.ToDayOfWeek() == day.DayOfWeek))
                    return day;
            }
            // No affected days, or none in the searched range, give the default date, which the
            // list overload drops.
            return new DateTime();
        }
    }
}
