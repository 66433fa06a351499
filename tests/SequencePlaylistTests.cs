using System.Collections.Generic;
using System;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Schedule;
using Xunit;

namespace Lorvalor.Client.Modules.ClientInterface.Tests
{
    public class SequencePlaylistTests
    {
        [Fact]
        public void PlaysItemsInOrderThenSignalsFinished()
        {
            var settings = new SequencePlaylistSettings<Item>
            {
                Id = "seq",
                Sequence = new List<IContentStructureSettings<Item>> { Item.Content("a"), Item.Content("b"), Item.Content("c") }
            };
            var playlist = ScheduleCreator.Instance.GetPlaylist(settings);
            var finished = 0;
            playlist.playlistFinishedObs().Subscribe(_ => finished++);

            var played = new List<string>();
            while (playlist.CurrentContent != null)
            {
                played.Add(playlist.CurrentContent.Id);
                playlist.ItemPlayFinished(playlist.CurrentContent);
            }

            Assert.Equal(new[] { "a", "b", "c" }, played);
            Assert.Equal(1, finished);
        }
    }
}
