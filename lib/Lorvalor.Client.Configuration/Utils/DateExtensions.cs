using System;
using Lorvalor.Client.Configuration.Types;

namespace Lorvalor.Client.Configuration.Utils
{
    public static class DateExtensions
    {
        /// <summary>
        /// Whole calendar months from date to other, negative when other is earlier.
        /// </summary>
        public static int GetMonthsDifference(this DateTime date, DateTime other)
        {
            return (other.Year - date.Year) * 12 + other.Month - date.Month;
        }

        public static DayOfWeek ToDayOfWeek(this WeekDay day)
        {
            return (DayOfWeek)(((int)day + 1) % 7);
        }

        public static WeekDay ToWeekDay(this DayOfWeek day)
        {
            return (WeekDay)(((int)day + 6) % 7);
        }
    }
}
