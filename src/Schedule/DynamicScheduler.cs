namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>
    /// The dynamic scheduler.
    /// </summary>
    /// <typeparam name="T">
    /// schedulable item
    /// </typeparam>
    public class DynamicScheduler<T> : IScheduler<T>, IScheduleConstraint
        where T : IScheduleItem
    {
        /// <summary>
        /// The schedule time info.
        /// </summary>
        private class ItemInfo
        {
            /// <summary>
            /// Gets or sets the Deadline.
            /// </summary>
            public double Deadline { get; set; }

            /// <summary>
            /// Gets or sets the PlayedTimes.
            /// </summary>
            public int PlayedTimes { get; set; }
        }

        private IEnumerable<T> schedule;
        private IDictionary<T, ItemInfo> items;
        private double time;
        private int underUtilizationCount;
        private T lastScheduled;
        private DateTime nextMediaPlanChange = DateTime.MaxValue; 

        /// <summary>
        /// Gets or sets the Schedule.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// valid list?
        /// </exception>
        public IEnumerable<T> Schedule
        {
            get
            {
                return this.schedule;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this.schedule = value;
                this.items = this.schedule.Where(li => li.SchedulePeriod.CompareTo(TimeSpan.Zero) != 0).ToDictionary(li => li, li => new ItemInfo { Deadline = 0 });

                var notSchedulableNow = this.schedule.Where(li => li.ScheduleConstraint != null && !li.ScheduleConstraint.CanSchedule(DateTime.Now));
                if (notSchedulableNow != null && notSchedulableNow.Count() != 0)
                {
                    nextMediaPlanChange = notSchedulableNow.Min(li => li.ScheduleConstraint.NextScheduleValidHint);
                }
            }
        }


        /// <summary>
        /// The schedule next.
        /// </summary>
        /// <returns>
        /// The <see cref="T"/>.
        /// </returns>
        public T ScheduleNext()
        {
            if (DateTime.Now >= nextMediaPlanChange)
            {
                Reset();
            }

            // check availability of schedule
            var schedulable = this.items.Where(li => li.Key.ScheduleConstraint == null || li.Key.ScheduleConstraint.CanScheduleNow);

            // calculate system resource utilization factor
            var u = schedulable.Sum(li => li.Key.ScheduleTime.TotalSeconds / li.Key.SchedulePeriod.TotalSeconds);

            // filter the ready jobs
            // read jobs are those that are about to overshot their T
            var ready = schedulable.Where(li => li.Value.Deadline <= this.time);

            // check ready jobs of top level priority
            // this encapsulates the requirement on priority execution
            // high prio jobs must take effect immediately without any jitter
            int? topLevelReadyPrio = ready.Max(li => (int?)li.Key.SchedulePriority);


            // check if we can allocate more time for the top-level priority. Im not sure if this claim can be totally removed,
            // as it causes the priority differentiation to fail
            double topLevelReadyTime = topLevelReadyPrio == null ? 0 : ready.Where(li => li.Key.SchedulePriority == topLevelReadyPrio).Sum(li => li.Key.ScheduleTime.TotalSeconds / li.Key.SchedulePeriod.TotalSeconds);

            var sched = schedulable.Where(li => !li.Key.Equals(lastScheduled));

            if (PreviousConstraint != null)
            {
                sched = sched.Where(li => PreviousConstraint.CanSchedule(li.Key, lastScheduled));
            }
               
            // pick the one with earliest deadline or primary by SP
            var s = topLevelReadyTime > 1.0
                        ? sched.OrderBy(li => li.Value.Deadline)
                        : sched.OrderBy(li => li.Key.SchedulePeriod.TotalSeconds - li.Key.ScheduleTime.TotalSeconds);

            // order further by priority (highest first)
            s = u > 1.0 ? s.OrderByDescending(li => li.Key.SchedulePriority) : s;

            // filter the deadlined
            var sr = s.Where(li => li.Value.Deadline <= this.time);

            // determine whether deadlined exists       
            var deadlinedExists = sr.Any();

            this.underUtilizationCount += deadlinedExists ? 0 : 1;

            // if no deadlined exists, use the TWSLT algorythm
            sr = deadlinedExists ? sr : schedulable.OrderBy(li => li.Key.SchedulePeriod.TotalSeconds - li.Key.ScheduleTime.TotalSeconds).OrderBy(li => li.Key.SchedulePeriod.TotalSeconds / (this.time / li.Value.PlayedTimes));

            if (sr != null && sr.Any())
            {
                var res = sr.First();

                // reccoord the play time for the scheduled task
                this.items[res.Key].Deadline += res.Key.SchedulePeriod.TotalSeconds;
                res.Value.PlayedTimes++;
                this.lastScheduled = res.Key;

                // ads the system runtime
                this.time += res.Key.ScheduleTime.TotalSeconds;

                return res.Key;
            } else {
                // no schedulable item available
                this.lastScheduled = default(T);
                return default(T);
            }
        }

        /// <summary>
        /// Gets or sets the PreviousConstraint.
        /// </summary>
        public ISchedulePreviousConstraint<T> PreviousConstraint { get; set; }

        /// <summary>
        /// The reset.
        /// </summary>
        public void Reset()
        {
            if (this.items != null)
            {
                this.items.ToList().ForEach(
                    li =>
                        {
                            li.Value.Deadline = 0;
                            li.Value.PlayedTimes = 0;
                        });
            }

            this.time = 0;
            this.underUtilizationCount = 0;

            this.nextMediaPlanChange = DateTime.MaxValue;

            var notSchedulableNow = this.schedule.Where(li => li.ScheduleConstraint != null && !li.ScheduleConstraint.CanSchedule(DateTime.Now));
            if (notSchedulableNow != null && notSchedulableNow.Count() != 0)
            {
                nextMediaPlanChange = notSchedulableNow.Min(li => li.ScheduleConstraint.NextScheduleValidHint);
            }
        }

        /// <summary>
        /// The advance time.
        /// </summary>
        /// <param name="timeSpan">
        /// The time span.
        /// </param>
        public void AdvanceTime(TimeSpan timeSpan)
        {
            this.time += timeSpan.TotalSeconds;
        }

        /// <summary>
        /// Gets the CanScheduleNow.
        /// </summary>
        public bool CanScheduleNow
        {
            get
            {
                if (this.schedule == null)
                {
                    return false;
                }

                return this.schedule.Any(li => li.ScheduleConstraint.IsNullOrCanScheduleNow());
            }
        }

        /// <summary>
        /// Gets the NextScheduleValidHint.
        /// </summary>
        public DateTime NextScheduleValidHint
        {
            get
            {
                if (this.schedule == null || this.items == null)
                {
                    return default(DateTime);
                }

                var now = DateTime.Now;

                var time = schedule.NextValidScheduleHint();

                var deadline =  Math.Max(items.ToList().Where(li => li.Key.ScheduleConstraint.IsNullOrCanScheduleNow() && li.Value.Deadline > this.time).OrderBy(li => li.Value.Deadline).Select(li => li.Value.Deadline).FirstOrDefault() - this.time, 0);

                var deadlineTime = deadline == 0 ? new DateTime() : now.AddSeconds(deadline);
                
                return new List<DateTime> { time, deadlineTime}.Where(li => li >= now).OrderBy(li => li).FirstOrDefault();
            }
        }

        /// <summary>
        /// The can schedule.
        /// </summary>
        /// <param name="dateTime">
        /// The date time.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool CanSchedule(DateTime dateTime)
        {
            if (this.schedule == null)
            {
                return false;
            }

            return this.schedule.Any(li => li.ScheduleConstraint == null || li.ScheduleConstraint.CanSchedule(dateTime));
        }
    }

    /// <summary>
    /// The schedule constraint extension.
    /// </summary>
    public static class ScheduleConstraintExtension
    {
        /// <summary>
        /// The or constraints.
        /// </summary>
        /// <param name="constraints">
        /// The constraints.
        /// </param>
        /// <typeparam name="T">
        /// Constraint type
        /// </typeparam>
        /// <returns>
        /// The <see cref="IScheduleConstraint"/>.
        /// </returns>
        public static IScheduleConstraint OrConstraints<T>(this IEnumerable<T> constraints) where T : IScheduleConstraint
        {
            return new OrConstraints<T>(constraints);
        }

        /// <summary>
        /// The is null or can schedule now.
        /// </summary>
        /// <param name="constraint">
        /// The constraint.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool IsNullOrCanScheduleNow(this IScheduleConstraint constraint)
        {
            return constraint == null || constraint.CanScheduleNow;
        }
    }

    /// <summary>
    /// The or.
    /// </summary>
    /// <typeparam name="T">
    /// Constraint type
    /// </typeparam>
    public class OrConstraints<T> : IEnumerable<T>, IScheduleConstraint where T : IScheduleConstraint
    {
        /// <summary>
        /// The _constraints.
        /// </summary>
        private IEnumerable<T> constraints;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrConstraints"/> class.
        /// </summary>
        /// <param name="constraints">
        /// The constraints.
        /// </param>
        public OrConstraints(IEnumerable<T> constraints)
        {
            this.constraints = constraints;
        }

        /// <summary>
        /// The get enumerator.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerator"/>.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            return this.constraints.GetEnumerator();
        }

        /// <summary>
        /// The get enumerator.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerator"/>.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.constraints.GetEnumerator();
        }

        /// <summary>
        /// Gets the CanScheduleNow.
        /// </summary>
        public bool CanScheduleNow
        {
            get
            {
                if (this.constraints == null || this.constraints.Count() == 0)
                {
                    return true;
                }

                return this.constraints.Any(li => li.CanScheduleNow);
            }
        }

        /// <summary>
        /// Gets the NextScheduleValidHint.
        /// </summary>
        public DateTime NextScheduleValidHint
        {
            get
            {
                return this.constraints == null ? default(DateTime) : this.constraints.Where(li => !li.CanScheduleNow).Select(li => li.NextScheduleValidHint).OrderBy(li => li).FirstOrDefault();
            }
        }

        /// <summary>
        /// The can schedule.
        /// </summary>
        /// <param name="dateTime">
        /// The date time.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool CanSchedule(DateTime dateTime)
        {
            return this.constraints == null || this.constraints.Any(li => li.CanSchedule(dateTime));
        }
    }

    /// <summary>
    /// The schedule extension.
    /// </summary>
    public static class ScheduleExtension
    {
        /// <summary>
        /// The next valid schedule hint.
        /// </summary>
        /// <param name="schedule">
        /// The schedule.
        /// </param>
        /// <typeparam name="T">
        /// Schedule item type
        /// </typeparam>
        /// <returns>
        /// The <see cref="DateTime"/>.
        /// </returns>
        public static DateTime NextValidScheduleHint<T>(this IEnumerable<T> schedule) where T : IScheduleItem
        {
            if (!schedule.Any(li => li.ScheduleConstraint == null))
            {
                return
                    schedule.Where(li => li.ScheduleConstraint != null).Select(
                        li => li.ScheduleConstraint.NextScheduleValidHint).OrderBy(li => li).ToList().FirstOrDefault();
            }

            return default(DateTime);
        }
    }
}
