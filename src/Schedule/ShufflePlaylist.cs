/*
 * A sequence playlist whose item order is randomised once, at construction, before Reset is
 * called.
 */
using System;
using System.Linq;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Schedule;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public class ShufflePlaylist<T> : SequencePlaylist<T> where T:IContentSettings
    {
        public ShufflePlaylist(ShufflePlaylistSettings<T> settings)
            : base(settings)
        {
            var random = new Random();

            // Each item draws one random key from a single Random, and sorting by those keys fixes
            // the shuffled order.
            this.PlaylistContent = PlaylistContent.OrderBy(i => random.Next()).ToList();
            Reset();
        }
       
    }
}
