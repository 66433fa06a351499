/*
 * Holds one playlist entry with its schedule timing, priority and volume; its constraint is the OR
 * of its media plan constraints.
 */
using System;
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Interfaces;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public class PlaylistItem : ILogicalCompositeItem, IScheduleItem
    {
        public ILogical Item { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Media plans as a logical OR composite
        /// </summary>
        public List<IScheduleConstraint> MediaPlans { get; set; }

        public TimeSpan ScheduleTime { get; set; }
        public TimeSpan SchedulePeriod { get; set; }

        public IScheduleConstraint ScheduleConstraint
        {
            get
            {
                // Rebuilt from MediaPlans on each read, so later changes to the list take effect.
                return MediaPlans.OrConstraints();
            }
        }
        public int SchedulePriority { get; set; }

        public double Volume { get; set; }

        public override string ToString()
        {
            // Printing evaluates CanScheduleNow, so the C value depends on the moment ToString
            // runs.
            return String.Format("PlaylistItem({1}/{2}, P={3}, C={4}, Item={0})", Item, ScheduleTime, SchedulePeriod,
                                 SchedulePriority, ScheduleConstraint.CanScheduleNow);
        }
    }
}
