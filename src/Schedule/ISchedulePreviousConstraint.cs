namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface ISchedulePreviousConstraint<T> where T: IScheduleItem
    {
        /// <summary>
        /// Does next (current) schedule item allow to be used with the previous one
        /// </summary>
        bool CanSchedule(T next, T previous);

    }
}
