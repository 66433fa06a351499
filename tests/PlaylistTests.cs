/*
 * Checks the order in which sequence, shuffle and dynamic playlists hand out items, and how media
 * plans let items in or keep them out. A playlist moves on when its current item is reported
 * finished. PlayToEnd runs until no item is current and counts the finished signals. Take asks for
 * a fixed number of items, for dynamic playlists that keep going. NOW covers the present, TOMORROW
 * lies wholly ahead, and both are reckoned when the class loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Modules.ClientInterface.Schedule;
using Xunit;

namespace Lorvalor.Client.Modules.ClientInterface.Tests
{
    public class PlaylistTests
    {
        private static readonly List<MediaPlan> NOW = new List<MediaPlan> { new MediaPlan { StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1) } };
        private static readonly List<MediaPlan> TOMORROW = new List<MediaPlan> { new MediaPlan { StartDate = DateTime.Now.AddDays(1), EndDate = DateTime.Now.AddDays(2) } };

        /// <summary>
        /// Fills the settings of any sequence kind, so the same helper also builds shuffle
        /// playlists.
        /// </summary>
        private static SequencePlaylistSettings<Item> Sequence(SequencePlaylistSettings<Item> settings, params IContentStructureSettings<Item>[] items)
        {
            settings.Id = "playlist";
            settings.Sequence.AddRange(items);
            return settings;
        }

        /// <summary>
        /// Each item asks for ten seconds of play; the tests below treat Repeat as the item's
        /// period, where a shorter period means it plays more often.
        /// </summary>
        private static DynamicContentSettings<Item> Dynamic(string id, int repeat, int priority = 0, List<MediaPlan> plan = null) =>
            new DynamicContentSettings<Item> { Content = Item.Content(id, plan), IntervalLength = TimeSpan.FromSeconds(10), Repeat = repeat, Priority = priority };

        private static ISchedule<Item> Dynamic(params DynamicContentSettings<Item>[] items)
        {
            var settings = new DynamicPlaylistSettings<Item> { Id = "dynamic" };
            settings.PlaylistContent.AddRange(items);
            return ScheduleCreator.Instance.GetPlaylist(settings);
        }

        private static List<string> PlayToEnd(ISchedule<Item> playlist, out int finished)
        {
            var ended = 0;
            playlist.playlistFinishedObs().Subscribe(_ => ended++);
            var played = new List<string>();
            // Stops when the playlist has no current item, which follows its finished signal.
            while (playlist.CurrentContent != null)
            {
                played.Add(playlist.CurrentContent.Id);
                playlist.ItemPlayFinished(playlist.CurrentContent);
            }
            finished = ended;
            return played;
        }

        private static List<string> Take(ISchedule<Item> playlist, int count)
        {
            var played = new List<string>();
            for (var i = 0; i < count; i++)
            {
                played.Add(playlist.CurrentContent.Id);
                playlist.ItemPlayFinished(playlist.CurrentContent);
            }
            return played;
        }

        [Fact]
        public void SequencePlaysItemsInOrderThenSignalsFinished()
        {
            var playlist = ScheduleCreator.Instance.GetPlaylist(Sequence(new SequencePlaylistSettings<Item>(),
                Item.Content("a"), Item.Content("b"), Item.Content("c")));

            Assert.Equal(new[] { "a", "b", "c" }, PlayToEnd(playlist, out var finished));
            Assert.Equal(1, finished);
        }

        [Fact]
        public void SequenceSkipsItemsOutsideTheirMediaPlan()
        {
            var playlist = ScheduleCreator.Instance.GetPlaylist(Sequence(new SequencePlaylistSettings<Item>(),
                Item.Content("later", TOMORROW), Item.Content("now", NOW), Item.Content("never", TOMORROW), Item.Content("always")));

            // Items whose plan has not begun are skipped, and an item with no plan always plays.
            Assert.Equal(new[] { "now", "always" }, PlayToEnd(playlist, out _));
        }

        [Fact]
        public void ShufflePlaysEachItemOnce()
        {
            var ids = Enumerable.Range(0, 20).Select(i => i.ToString()).ToArray();
            var playlist = ScheduleCreator.Instance.GetPlaylist(Sequence(new ShufflePlaylistSettings<Item>(),
                ids.Select(id => Item.Content(id)).ToArray()));

            var played = PlayToEnd(playlist, out var finished);

            Assert.IsType<ShufflePlaylist<Item>>(playlist);
            // Sorting the played ids back shows that each played exactly once, whatever order the
            // shuffle chose.
            Assert.Equal(ids, played.OrderBy(int.Parse));
            Assert.Equal(1, finished);
        }

        [Fact]
        public void DynamicPlaysShorterPeriodsMoreOften()
        {
            // Over 12 plays, period 20 plays three times as often as period 60: 9 against 3.
            var played = Take(Dynamic(Dynamic("every20s", 20), Dynamic("every60s", 60)), 12);

            Assert.Equal(9, played.Count(id => id == "every20s"));
            Assert.Equal(3, played.Count(id => id == "every60s"));
        }

        [Fact]
        public void DynamicOverloadedPlaysHigherPrioritiesFirst()
        {
            // Three items each asking ten seconds of every twenty want 150% of the time. The
            // highest priority fills half of the 12 slots, the lowest gets none, and the middle
            // one takes the other six.
            var played = Take(Dynamic(Dynamic("low", 20, 1), Dynamic("high", 20, 5), Dynamic("middle", 20, 3)), 12);

            Assert.Equal(6, played.Count(id => id == "high"));
            Assert.DoesNotContain("low", played);
        }

        [Fact]
        public void DynamicEndsWhenItsLastItemLeavesItsMediaPlan()
        {
            var plan = new MediaPlan { StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1) };
            var playlist = Dynamic(Dynamic("a", 20, 0, new List<MediaPlan> { plan }));
            var finished = 0;
            playlist.playlistFinishedObs().Subscribe(_ => finished++);

            // The plan's end is moved into the past after the playlist is built; the test expects
            // two more plays of a, then no current item and one finished signal.
            plan.EndDate = DateTime.Now.AddHours(-1);
            Assert.Equal(new[] { "a", "a" }, Take(playlist, 2));

            Assert.Null(playlist.CurrentContent);
            Assert.Equal(1, finished);
        }

        private class Job : IScheduleItem
        {
            public string Id { get; set; }
            /// <summary>
            /// Ten seconds in every twenty, the same load as each dynamic item above.
            /// </summary>
            public TimeSpan ScheduleTime => TimeSpan.FromSeconds(10);
            public TimeSpan SchedulePeriod => TimeSpan.FromSeconds(20);
            public IScheduleConstraint ScheduleConstraint { get; set; }
            public int SchedulePriority => 0;
        }

        [Fact]
        public void SchedulerTakesNoConstraintAsAlwaysAndNeverAsNever()
        {
            var scheduler = new DynamicScheduler<Job>
            {
                Schedule = new List<Job> { new Job { Id = "free" }, new Job { Id = "never", ScheduleConstraint = DayTimeConstraint.Never } }
            };
            // Reset comes after Schedule is set and before the first ScheduleNext.
            scheduler.Reset();

            // A job with no constraint is always eligible, while the Never constraint keeps the
            // other job out of every slot.
            Assert.Equal(new[] { "free", "free", "free" }, Enumerable.Range(0, 3).Select(_ => scheduler.ScheduleNext().Id));
        }

        [Fact]
        public void DynamicSchedulesNoItemOutsideItsMediaPlan()
        {
            // Across 12 plays, only items inside their plan, or with no plan, appear.
            var played = Take(Dynamic(Dynamic("a", 20, 0, NOW), Dynamic("later", 20, 0, TOMORROW), Dynamic("b", 20)), 12);

            Assert.Equal(new[] { "a", "b" }, played.Distinct().OrderBy(id => id));
        }
    }
}
