/*
 * Exercises PlayLengthHandler both against real time and with signals driven by hand. Every
 * handler built by Handler sets one shared event when it fires EndedObs, so a test waits on or
 * reads that event and resets it before it builds the next handler. The timed tests pair a short
 * wait that must fail with a generous one that must succeed, which tells "not yet" apart from
 * "done".
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Modules.Interfaces.Base;
using Xunit;
using EndedType = Lorvalor.Client.Configuration.Types.PlayLength.ContentEndedType;

namespace Lorvalor.Client.Modules.ClientInterface.Tests
{
    public class PlayLengthHandlerTests
    {
        private readonly ManualResetEventSlim _ended = new ManualResetEventSlim();

        private PlayLengthHandler Handler(PlayLength length)
        {
            var handler = new PlayLengthHandler(length, new Logger());
            handler.EndedObs().Subscribe(_ => _ended.Set());
            return handler;
        }

        /// <summary>
        /// A defined length with no count and no date.
        /// </summary>
        private static PlayLength Defined(int milliseconds) =>
            new PlayLength(EndedType.LengthDefined, TimeSpan.FromMilliseconds(milliseconds), null, null);

        [Fact]
        public void DefinedLengthEndsAfterItsLengthAndNotBefore()
        {
            var handler = Handler(Defined(300));
            handler.Start(new Subject<Unit>());

            // Not ended at 150 ms of a 300 ms length, but ended within two seconds.
            Assert.False(_ended.Wait(150));
            Assert.True(_ended.Wait(2000));
            // RunningTime reaches about the full length, with 10 ms of margin for timer slack.
            Assert.True(handler.RunningTime >= TimeSpan.FromMilliseconds(290));
        }

        [Fact]
        public void WhenReadyEndsWhenThePlaylistFinishes()
        {
            // A one-item sequence, so finishing its item finishes the playlist and gives the ready
            // signal.
            var playlist = ScheduleCreator.Instance.GetPlaylist(new SequencePlaylistSettings<Item>
            {
                Id = "playlist", Sequence = new List<IContentStructureSettings<Item>> { Item.Content("a") }
            });
            var handler = Handler(new PlayLength(EndedType.WHEN_READY));
            handler.Start(playlist.playlistFinishedObs());

            Assert.False(_ended.IsSet);
            playlist.ItemPlayFinished(playlist.CurrentContent);
            Assert.True(_ended.IsSet);
        }

        [Fact]
        public void ReadySignalsEndByTheirEndType()
        {
            var regions = new List<Subject<Unit>> { new Subject<Unit>(), new Subject<Unit>() };
            var whenReady = Handler(new PlayLength(EndedType.WHEN_READY));
            whenReady.Start(regions.ConvertAll(r => (IObservable<Unit>)r));

            regions[0].OnNext(Unit.Default);
            // A second signal from the same region does not stand in for the other region being
            // ready.
            regions[0].OnNext(Unit.Default);
            Assert.False(_ended.IsSet);
            regions[1].OnNext(Unit.Default);
            Assert.True(_ended.IsSet);

            _ended.Reset();
            var signal = new Subject<Unit>();
            // A Count of 3 needs three signals, and here all three come from one source.
            Handler(new PlayLength(EndedType.Count, null, 3, null)).Start(signal);
            signal.OnNext(Unit.Default);
            signal.OnNext(Unit.Default);
            Assert.False(_ended.IsSet);
            signal.OnNext(Unit.Default);
            Assert.True(_ended.IsSet);

            _ended.Reset();
            // A date 100 ms ahead ends the handler without any ready signal.
            Handler(new PlayLength(EndedType.READY_OR_DATE, null, null, DateTime.Now.AddMilliseconds(100))).Start(new Subject<Unit>());
            Assert.True(_ended.Wait(2000));
        }

        [Fact]
        public void PauseHoldsTheDefinedLength()
        {
            var handler = Handler(Defined(200));
            handler.Start(new Subject<Unit>());
            // Paused straight after Start, so the 200 ms length is held through the 400 ms wait.
            handler.Paused = true;

            Assert.False(_ended.Wait(400));
            handler.Paused = false;
            Assert.True(_ended.Wait(2000));
        }

        [Fact]
        public void StopKeepsItFromEnding()
        {
            var signal = new Subject<Unit>();
            var handler = Handler(Defined(100));
            handler.Start(signal);
            handler.Stop();

            // After Stop, neither the ready signal nor the timer ends the handler.
            signal.OnNext(Unit.Default);
            Assert.False(_ended.Wait(300));
        }
    }
}
