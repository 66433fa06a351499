using System;
using System.Collections.Generic;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface IScheduler<T> : IScheduleConstraint where T: IScheduleItem
    {
        IEnumerable<T> Schedule { get; set; }

        /// <summary>
        /// Gets next item in schedule. Everytime a new item is retrieved when the start-end constraints are satisfied
        /// </summary>
        /// <exception cref="ScheduleConstraintException">Wrong hours and days constraint in schedule </exception>
        T ScheduleNext();

        /// <summary>
        /// Advances current time by timeSpan. 
        /// If current time reaches end hour (e.g. current hour is 14 and end hour is 15 and we advance time by 3600 secs) so the current hour 
        /// becomes 15 that is out of the scope. In that case the current time is set to the start hour of the next valid day
        /// </summary>
        void AdvanceTime(TimeSpan timeSpan);

    }
}
