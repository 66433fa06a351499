using System;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface IScheduleConstraint
    {
        /// <summary>
        /// If current datetime allows (e.g.current hour is between start hour and end hour and current day of week is in days of week)
        /// </summary>
        bool CanScheduleNow { get; }

        /// <summary>
        /// Returns datetime that hints us when the schedule constraint is valid for scheduling (e.g.start hour is 10, so next valid schedule hint time is today at 10 o´clock)
        /// </summary>
        DateTime NextScheduleValidHint { get; }

        bool CanSchedule(DateTime dateTime);
    }
}
