/*
 * Adapts a pair of delegates over a stored list of media plans to IScheduleConstraint. Whether
 * scheduling is allowed comes from one delegate applied to that list, and the next valid time
 * comes from the other. A missing delegate falls back to allowed and to the default DateTime.
 * Always leaves both delegates null, while Never supplies delegates that refuse every time and
 * hint DateTime.MaxValue.
 */
using System;
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Types;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public class DayTimeConstraint : IScheduleConstraint
    {
        public delegate bool MediaPlayAllowedDelegate(List<MediaPlan> plan);

        public delegate DateTime NextScheduleHintDelegate(List<MediaPlan> plan);


        public DayTimeConstraint()
            : this(null, null, null)
        {

        }

        public DayTimeConstraint(List<MediaPlan> mediaPlan, MediaPlayAllowedDelegate mediaPlanAllowedReference, NextScheduleHintDelegate nextScheduleHintReference)
        {
            this.mediaPlan = mediaPlan;
            this.mediaPlanAllowedReference = mediaPlanAllowedReference;
            this.nextScheduleHintReference = nextScheduleHintReference;
        }

        /// <summary>
        /// Passed unchanged to both delegates on each call; it is null for both Always and Never.
        /// </summary>
        List<MediaPlan> mediaPlan;
        MediaPlayAllowedDelegate mediaPlanAllowedReference;
        NextScheduleHintDelegate nextScheduleHintReference;

        public static DayTimeConstraint Always
        {
            get { return new DayTimeConstraint(); }
        }

        public static DayTimeConstraint Never
        {
            get { return new DayTimeConstraint(null, plan => false, plan => DateTime.MaxValue); }
        }




        #region IScheduleConstraint

        public bool CanScheduleNow
        {
            get
            {
                return CanSchedule(DateTime.Now);
            }
        }

        public DateTime NextScheduleValidHint
        {
            get
            {
                // With no hint delegate, as for Always, the hint is default(DateTime) rather than
                // the current time.
                if (nextScheduleHintReference == null)
                {
                    return default(DateTime);
                }
                return nextScheduleHintReference.Invoke(mediaPlan);
            }
        }

        public bool CanSchedule(DateTime dateTime)
        {
            // A null allow delegate, as in Always, permits every time asked about.
            if (mediaPlanAllowedReference == null)
            {
                return true;
            }
            return mediaPlanAllowedReference.Invoke(mediaPlan);
        }

        #endregion
    }
}
