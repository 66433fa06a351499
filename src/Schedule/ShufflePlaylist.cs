using System;
using System.Linq;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Schedule;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public class ShufflePlaylist<T> : SequencePlaylist<T> where T:IContentSettings
    {
        public ShufflePlaylist(ScheduleSettings<T> settings)
            : base(settings)
        {
            var random = new Random();

            this.Items = Items.OrderBy(i => random.Next());
        }
       
    }
}
