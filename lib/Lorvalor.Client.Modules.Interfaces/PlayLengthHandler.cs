/*
 * Turns a PlayLength into a single end signal for playing content. Start subscribes to the ready
 * signals and creates one timer. Ready counts the signals or ticks them off, while the timer
 * serves a date or a defined length, and both paths go through End. End calls Stop under the
 * shared lock, then fires EndedObs outside it, and the _ended flag that Stop sets keeps the firing
 * to one. Pausing stops the stopwatch and holds the timer; resuming re-arms the timer with the
 * length still left.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;
using EndedType = Lorvalor.Client.Configuration.Types.PlayLength.ContentEndedType;

namespace Lorvalor.Client.Modules.Interfaces.Base
{
    /// <summary>
    /// Decides from a PlayLength when playing content ends, and then fires EndedObs once.
    /// The signals handed to Start tell that the content, or each of its parts, is ready.
    /// </summary>
    public class PlayLengthHandler
    {
        private readonly PlayLength _length;
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private readonly Subject<Unit> _endedSubj = new Subject<Unit>();
        private readonly Stopwatch _runningWatch = new Stopwatch();
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        /// <summary>
        /// Indexes of the ready signals not heard yet; WHEN_READY and READY_OR_DATE end once this
        /// set is empty.
        /// </summary>
        private HashSet<int> _notReady;
        /// <summary>
        /// Signals heard across all the ready observables together, used only by the Count end
        /// type.
        /// </summary>
        private int _signals;
        private Timer _timer;
        private bool _paused;
        /// <summary>
        /// Set by Stop; once it is set, End returns early, so EndedObs fires at most once.
        /// </summary>
        private bool _ended;

        public PlayLengthHandler(PlayLength length, ILogger logger)
        {
            // A null length falls back to a default PlayLength.
            _length = length ?? new PlayLength();
            _logger = logger;
        }

        public IObservable<Unit> EndedObs()
        {
            return _endedSubj;
        }

        /// <summary>
        /// The time played; time spent paused does not count.
        /// </summary>
        public TimeSpan RunningTime => _runningWatch.Elapsed;

        /// <summary>
        /// While paused, a defined length does not run out.
        /// </summary>
        public bool Paused
        {
            set
            {
                lock (_lock)
                {
                    if (_paused == value)
                        return;
                    _paused = value;
                    // Before Start, or after the end, only the flag changes; Start then applies a
                    // pause that was set earlier.
                    if (_timer != null && !_ended)
                        ApplyPause();
                }
            }
        }

        public void Start(IObservable<Unit> readyObs)
        {
            Start(new List<IObservable<Unit>> { readyObs });
        }

        public void Start(List<IObservable<Unit>> readyObs)
        {
            lock (_lock)
            {
                _notReady = new HashSet<int>(Enumerable.Range(0, readyObs.Count));
                // The timer is created unarmed; the date below or the defined length in ApplyPause
                // arms it.
                _timer = new Timer(_ => End());
                for (var i = 0; i < readyObs.Count; i++)
                {
                    // A copy is taken on each pass, so each subscription reports its own index
                    // rather than the value the loop ends with.
                    var index = i;
                    _subscriptions.Add(readyObs[i].Subscribe(_ => Ready(index)));
                }

                // A date already passed gives a zero delay, so the timer fires at once.
                if (_length.EndType == EndedType.READY_OR_DATE && _length.Date != null)
                    _timer.Change(Max(_length.Date.Value - DateTime.Now, TimeSpan.Zero), Timeout.InfiniteTimeSpan);
                // Starts the stopwatch, or leaves it stopped if Paused was set before Start, and
                // arms a defined length.
                ApplyPause();
            }
        }

        /// <summary>
        /// Ends the timing without firing EndedObs.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _ended = true;
                _runningWatch.Stop();
                _timer?.Dispose();
                _subscriptions.ForEach(s => s.Dispose());
                _subscriptions.Clear();
            }
        }

        public void Unload()
        {
            Stop();
            _endedSubj.OnCompleted();
        }

        private void ApplyPause()
        {
            if (_paused)
                _runningWatch.Stop();
            else
                _runningWatch.Start();

            // Arms the timer with the length still left: a 300 ms length paused after 100 ms is
            // re-armed with 200 ms on resume. LengthDefined needs Length to have a value.
            if (_length.EndType == EndedType.LengthDefined)
                _timer.Change(_paused ? Timeout.InfiniteTimeSpan : Max(_length.Length.Value - RunningTime, TimeSpan.Zero), Timeout.InfiniteTimeSpan);
        }

        private void Ready(int index)
        {
            lock (_lock)
            {
                switch (_length.EndType)
                {
                    case EndedType.Count:
                        // With a Count of 3, the third signal ends the content; a null Count ends
                        // it on the first signal.
                        if (++_signals < (_length.Count ?? 1))
                            return;
                        break;
                    case EndedType.WHEN_READY:
                    case EndedType.READY_OR_DATE:
                        // Removing an index that is already gone changes nothing, so repeated
                        // signals from one part count once.
                        _notReady.Remove(index);
                        if (_notReady.Count > 0)
                            return;
                        break;
                    default:
                        // Other end types, such as LengthDefined, ignore ready signals.
                        return;
                }
            }
            // Called after the lock is released, so EndedObs subscribers do not run while it is
            // held.
            End();
        }

        private void End()
        {
            lock (_lock)
            {
                if (_ended)
                    return;
                Stop();
            }

            // An exception from a subscriber is logged, so it does not reach the timer thread or
            // the source of the ready signal.
            try
            {
                _endedSubj.OnNext(Unit.Default);
            }
            catch (Exception ex)
            {
                _logger.Error(this, ex);
            }
        }

        /// <summary>
        /// Timer.Change rejects negative delays other than the infinite one, so remaining times are
        /// clamped to zero with this.
        /// </summary>
        private static TimeSpan Max(TimeSpan a, TimeSpan b)
        {
            return a > b ? a : b;
        }
    }
}
