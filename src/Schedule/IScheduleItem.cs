using System;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface IScheduleItem
    {
        /// <summary>
        /// Required length of schedule time (how long will be the item in the playlist)
        /// </summary>
        TimeSpan ScheduleTime { get; }

        /// <summary>
        /// When this item is next time scheduled after the last current scheduled item (inclusive)
        /// </summary>
        TimeSpan SchedulePeriod { get; }

        IScheduleConstraint ScheduleConstraint { get; }

        /// <summary>
        /// If two or more schedule items have the same schedule period, this parameter decides which priority will have this item (higher first).
        /// </summary>
        int SchedulePriority { get; }
    }
}
