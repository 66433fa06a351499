using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Lorvalor.Client.Common.Attributes;
using Lorvalor.Client.Common.Attributes.Enums;
using Lorvalor.Client.Common.Shared.Ui;
using Lorvalor.Client.Common.Utils;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Modules.ClientInterface.Content;
using Lorvalor.Client.Modules.ClientInterface.Exceptions;
using Lorvalor.Client.Modules.ClientInterface.Schedule.Transition;
using Lorvalor.Client.Modules.Interfaces.Base;
using Lorvalor.Client.Modules.Interfaces.Base.Content;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;
using LogType = Lorvalor.Client.Configuration.Types.Log.LogCriteria.Type;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
	/// <summary>
	/// This class is responsible for controlling and playing <see cref="ISchedule{TContent}"/> struct.
	/// Implementation of <see cref="IContent"/> struct  layer.
	/// Contains only
	/// * standard methods used by all contents
	/// ** <see cref="ResetAndPrepare"/>
	/// ** <see cref="ChangePlanSettings"/>
	/// ** <see cref="SetNewSchedule(ISchedule{T})"/>
	/// ** <see cref="PlayingEndedObs"/>
	/// ** <see cref="Start"/> = inherited from <see cref="IContent"/> and overloaded by <see cref="Start(PlayLength,bool)"/>
	/// ** <see cref="Stop"/> = inherited from <see cref="IContent"/>
	/// ** <see cref="Unload"/>
	/// * standard proerties
	/// ** <see cref="Volume"/>
	/// ** <see cref="IsMuted"/>
	/// ** <see cref="PlayingTime"/>
	/// ** <see cref="IsPaused"/>
	/// ** <see cref="Display"/>
	/// </summary>
	/// <typeparam name="T">Type of Content <see cref="IContentSettings"/></typeparam>
	public class ScheduleController<T> : DispatcherObject, IContent where T : IContentSettings, IEquatable<T>
	{
		#region Constants

		private static readonly TimeSpan MINIMAL_SCHEDULE_LENGTH = TimeSpan.FromSeconds(3);

		#endregion

		#region Fields

		private readonly object _durableLock = new object();
		private readonly object _moveToNextContentLock = new object();
		private readonly Subject<Unit> _playingEndedSubj = new Subject<Unit>();
		private readonly object _unloadLock = new object();
		private readonly Size _containerSize;
		private readonly Func<ContentInputs<T>, IContent> _prepareContent;

		/// <summary>
		/// The transition length in seconds
		/// </summary>
		private const double TRANSITION_LENGTH = 0.25;

		private readonly TransitionPresenter _transitionPresenter;
		private readonly When _whenTransitionEnded;
		private bool _paused;
		private readonly ISchedule<T> _schedule;
		private double _volume = 1.0;
		private double VolumeCalculated => Volume * _schedule.Volume;

		private readonly ManualResetEventSlim _noAdvanceUntilNewTask = new ManualResetEventSlim(initialState: true);

		private PreparedContent<T> _currentContent;
		private PreparedContent<T> _precedingContent;
		private PreparedContent<T> _followingContent;
		private Task<PreparedContent<T>> _followingContentPreparationTask;
		private int _cutCounter;
		private FadingSettings _fading;
		private Context _originalContext;
		private PlayLength _playLength;
		private IDisposable _playLengthEndedDisposable;
		private bool _scheduleEnded;
		private DateTime? _startTimestamp;

		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="schedule"><see cref="ISchedule{TContent}"/> to display</param>
		/// <param name="getContentReadyMethod">A method which converts <see cref="IContentStructureSettings{T}"/> &rarr; <see cref="IContent"/></param>
		/// <param name="logger">A logger</param>
		/// <param name="containerSize">Size of the container</param>
		public ScheduleController(ISchedule<T> schedule, Func<ContentInputs<T>, IContent> getContentReadyMethod, ILogger logger, Size containerSize)
		{
			Defensive.VerifyMainThread();
			DEBUG($"ScheduleController ctor ID: {schedule.Id} ({schedule.Name ?? "unknown"}) typeof {schedule.GetType()}");

			_prepareContent = getContentReadyMethod;
			_schedule = schedule;
			_fading = _schedule.Fading;

			_containerSize = containerSize;
			Logger = logger;
			PlayLengthHandler = null;

			_transitionPresenter = new TransitionPresenter();
			_transitionPresenter.Transition = new FadeTransition()
			{
				Duration = new Duration(TimeSpan.FromSeconds(TRANSITION_LENGTH))
			};
			_whenTransitionEnded = new When(_transitionPresenter, "TransitionCompleted");

			ResetAndPrepare();
		}

		/// <summary>
		/// Content to be displayed
		/// </summary>
		public UIElement Display => _transitionPresenter;

		private bool _isUnloaded;

		/// <summary>
		/// Change IsUnloaded to true when called Unload
		/// </summary>
		public bool IsUnloaded
		{
			get
			{
				lock (_unloadLock)
				{
					return _isUnloaded;
				}
			}
			set
			{
				lock (_unloadLock)
				{
					_isUnloaded = value;
				}
			}
		}


		#region Public interface

		/// <summary>
		/// It serves to print logs for <see cref="ScheduleController{T}"/>
		/// </summary>
		public ILogger Logger { get; }


		private bool _mute;

		/// <summary>
		/// Muted state
		/// </summary>
		public bool IsMuted
		{
			get { return _mute; }
			set
			{
				_mute = value;
				// aplikuj stav na pouzivany content
				if (_currentContent?.Content != null)
				{
					_currentContent.Content.IsMuted = value;
				}
			}
		}

		/// <summary>
		/// Volume of the schedule
		/// </summary>
		public double Volume
		{
			get { return _volume; }
			set
			{
				_volume = value;
				if (_currentContent?.Content != null)
				{
					_currentContent.Content.Volume = VolumeCalculated;
				}
			}
		}

		/// <summary>
		/// if true = activity changes automaticaly
		/// if this is false, and the playlist differs from that which is played, the last played Content changes immediately
		/// </summary>
		public bool Nonstop { get; set; }

		/// <summary>
		/// Current pause state
		/// </summary>
		public bool IsPaused
		{
			get { return _paused; }
			set
			{
				if (Equals(_paused, value))
					return;
				_paused = value;
				SetPause(value);
			}
		}

		/// <summary>
		/// How long after the launch of the content
		/// </summary>
		public TimeSpan PlayingTime => PlayLengthHandler != null ? PlayLengthHandler.RunningTime : TimeSpan.Zero;

		private PlayLengthHandler PlayLengthHandler { get; set; }

		/// <summary>
		/// Resets ScheduleController and stop activity.
		/// </summary>
		public void ResetAndPrepare()
		{
			VerifyAccess();
			_currentContent = null;
			_precedingContent = null;

			_followingContent = null;
			_schedule.Reset();

			_scheduleEnded = false;

			var contentForPrep = _schedule?.CurrentContent;
			_followingContentPreparationTask = contentForPrep == null ? null : PrepareContentAsync(contentForPrep, true);
		}

		/// <summary>
		/// Change plan by URL
		/// </summary>
		public void ChangePlanSettings(string settings)
		{
			VerifyAccess();
			throw new Exception("Not yet implemented.");
		}

		/// <summary>
		/// Set new <see cref="ISchedule{TContent}"/>
		/// </summary>
		public void SetNewSchedule(ScheduleSettings<T> scheduleSett)
		{
			VerifyAccess();
			var schedule = ScheduleCreator.Instance.GetPlaylist(scheduleSett);
			SetNewSchedule(schedule);
		}

		/// <summary>
		/// Set new <see cref="ISchedule{TContent}"/>
		/// </summary>
		public void SetNewSchedule(ISchedule<T> schedule)
		{
			VerifyAccess();
			throw new Exception("Not yet implemented.");
		}

		/// <summary>
		/// <see cref="Observable"/> which is fired when animation for last <see cref="IContent"/> end. 
		/// </summary>
		public IObservable<Unit> PlayingEndedObs()
		{
			return _playingEndedSubj;
		}


		/// <summary>
		/// Play content
		/// </summary>
		/// <param name="length">How long should play <see cref="IContent"/></param>
		/// <param name="nonstop">If it is <see langword="true"/> and is changed <see cref="ISchedule{TContent}"/> we wil use new <see cref="ISchedule{TContent}"/></param>
		public void Start(PlayLength length, bool nonstop = true)
		{
			VerifyAccess();
			Nonstop = nonstop;
			Start(length);
		}

		/// <summary>
		/// Stop playing content
		/// </summary>
		void IContent.Stop()
		{
			Stop();
		}

		/// <summary>
		///     Unloads the content. 
		/// </summary>
		public void Unload()
		{
			VerifyAccess();
			lock (_unloadLock)
			{
				if (IsUnloaded)
				{
					return;
				}
				IsUnloaded = true;
			}

			if (_precedingContent?.Content != null)
			{
				UnloadContent(_precedingContent);
				_precedingContent = null;
				Console.WriteLine("old content unloaded");
			}

			if (_currentContent?.Content != null)
			{
				UnloadContent(_currentContent);
				_currentContent = null;
				Console.WriteLine("current content unloaded");
			}

			if (_followingContent?.Content != null)
			{
				UnloadContent(_followingContent);
				_followingContent = null;
				Console.WriteLine("next content unloaded");
			}

			try
			{
				var converter = new ContentStructureConverter<T>(_prepareContent, Logger);
				converter.ClearStorage();
			}
			catch (Exception e)
			{
				Logger.LogClientMsg(this, LogType.ERROR, e);
			}

			PlayLengthHandler?.Unload();
		}

		private static bool IsTaskFaulted(Task task)
		{
			try
			{
				if (!task.IsCompleted)
				{
					task.Wait();
				}
				return task.IsFaulted;
			}
			catch (AggregateException)
			{
				return true;
			}
		}

		private void Stop()
		{
			//if we are playing durable Schedule 
			//no Stop is needed, because we want durable Schedule
			//play longer, then we want
			//so if we would Stop durable Schedule by calling Stop, we 
			//destroy Durable attribute
			if (_schedule.Durable)
				return;
			if (IsUnloaded)
				return;

			if (PlayLengthHandler != null)
			{
				PlayLengthHandler.Stop();
				_playLengthEndedDisposable.Dispose();
			}

			if (_currentContent?.Content != null)
			{
				_currentContent.Content.Stop();

				SavePlaylistState();

				var capture = _currentContent;
				_whenTransitionEnded.Do(() => UnloadContent(capture));
			}
		}

		private void Start(PlayLength length)
		{
			_originalContext = Thread.CurrentContext;
			try
			{
				_playLength = length;
				StartImpl();
			}
			catch (Exception ex)
			{
				Logger.LogClientMsg(this, LogType.WARN, ex);
			}
		}

		/// <summary>
		/// Starts schedule
		/// </summary>
		private void StartImpl()
		{
			DEBUG("StartImpl");

			if (_startTimestamp == null)
				_startTimestamp = DateTime.Now;

			lock (_durableLock)
			{
				// pokud jde o trvalé playlist a je ve stavu pause, odpausujeho
				if (_schedule.Durable && IsPaused)
				{
					IsPaused = false;
					return;
				}

				if (IsUnloaded)
				{
					return;
				}

				if (!_schedule.Durable && _playLengthEndedDisposable == null)
				{
					PlayLengthHandler = new PlayLengthHandler(_playLength, Logger);
					_playLengthEndedDisposable = PlayLengthHandler.EndedObs().Subscribe(PlayLengthEnded);
					PlayLengthHandler.Start(_schedule.playlistFinishedObs());
				}

				// advance icontent
				MoveToNextContent();
				SavePlaylistState();
			}
		}

		private void PlayLengthEnded(Unit v)
		{
			DEBUG("PlayLengthEnded");
			Dispatcher.CheckedInvoke(() => ScheduleEnded(true));
		}

		private void ScheduleEnded(bool endedFromTimer)
		{
			VerifyAccess();

			if (_scheduleEnded)
			{
				return;
			}
			DEBUG("ScheduleEnded: " + (_currentContent?.ContentDetails?.Id ?? "(unknown)"));
			try
			{
				if (_schedule.Durable)
				{
					IsPaused = true;
					if (_currentContent?.Content != null)
					{
						_currentContent.Content.Stop();
						var capture = _currentContent;
						_whenTransitionEnded.Do(() => UnloadContent(capture));
					}
				}
				else
				{
					_scheduleEnded = true;
					if (_currentContent?.Content != null)
					{
						_currentContent.Content.Stop();
						var capture = _currentContent;
						_whenTransitionEnded.Do(() => UnloadContent(capture));
					}
				}

				// Playlist konci predevsim, pokud timer vyhodnotil,
				// ze schedule bylo spusteno dostatecne dlouho.
				// Jedine u play when ready schedule vyhlasime jako
				// odehrane jiz nyni
				bool endsWhenReady = _schedule.Length != null && (_schedule.Length.EndType == PlayLength.ContentEndedType.WHEN_READY || _schedule.Length.EndType == PlayLength.ContentEndedType.READY_OR_DATE);
				if (endedFromTimer || !endsWhenReady)
				{
					_playingEndedSubj.OnNext(new Unit());
				}

				// pokud je schedule nonstop(durable nebo str.ready) resetujeho a pustimeznovu
				if (endsWhenReady || Nonstop)
				{
					ScheduleRestart();
				}
			}
			catch (Exception ex)
			{
				Logger.LogClientMsg(this, LogType.WARN, ex);
			}
		}

		/// <summary>
		/// Akce ve chvili kdy dobehl Durable schedule
		/// </summary>
		private void ScheduleEndedDurable()
		{
			DEBUG("ScheduleEndedDurable: " + (_currentContent?.ContentDetails?.Id ?? "(unknown)"));
			try
			{
				if (_cutCounter == 0)
				{
					_playingEndedSubj.OnNext(new Unit());
					return;
				}

				if (_currentContent?.Content != null)
				{
					_currentContent.Content.Stop();
					var capture = _currentContent;
					_whenTransitionEnded.Do(() => UnloadContent(capture));
				}

				ResetAndPrepare();
				StartImpl();
			}
			catch (Exception ex)
			{
				Logger.LogClientMsg(this, LogType.WARN, ex);
			}
		}

		private void ScheduleRestart()
		{
			var runLength = DateTime.Now - _startTimestamp;
			if (runLength.HasValue && runLength < MINIMAL_SCHEDULE_LENGTH)
			{
				Task.Factory.StartNew(() =>
				{
					var id = _schedule?.Id ?? string.Empty;
					var penalty = MINIMAL_SCHEDULE_LENGTH - runLength.Value;
					Logger.LogClientMsg(GetType(), LogType.INFO,
						$"Delka behu schedule ID={id} byla pouze {runLength} a bude penalizovana {penalty}.");
					_startTimestamp = null;
					Dispatcher.CheckedInvoke(ResetAndPrepare);
					Thread.Sleep(penalty);
					Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) StartImpl);
				});
				return;
			}
			_startTimestamp = null;
			ResetAndPrepare();
			StartImpl();
		}

		/// <summary>
		/// Nastavi pauzu je-li je jiz nastavena nastavi ruseni pauzy
		/// </summary>
		/// <param name="setPause">Target Pause/Unpause</param>
		private void SetPause(bool setPause)
		{
			DEBUG("Setting Pause to " + setPause);

			if (setPause)
			{
				Pause();
			}
			else
			{
				Unpause();
			}

			if (_currentContent?.Content != null)
			{
				_currentContent.Content.IsPaused = setPause;

				SavePlaylistState();
			}
		}

		/// <summary>
		/// Disable Pause
		/// </summary>
		private void Unpause()
		{
			DEBUG("Unpause start");
			Dispatcher.CheckedInvoke(MoveToNextContent); // next now

			PlayLengthHandler = new PlayLengthHandler(new PlayLength(
				PlayLength.ContentEndedType.WHEN_READY), Logger);
			_playLengthEndedDisposable?.Dispose();
			_playLengthEndedDisposable = PlayLengthHandler.EndedObs().Subscribe(PlayLengthEnded);
			PlayLengthHandler.Start(_schedule.playlistFinishedObs());
			DEBUG("Unpause end");
		}

		/// <summary>
		/// Pause schedule
		/// </summary>
		private void Pause()
		{
			if (_currentContent?.Content != null)
			{
				_currentContent.Content.Stop();
				UnloadContent(_currentContent); // unload now
			}

			if (PlayLengthHandler != null)
			{
				PlayLengthHandler.Stop();
				_playLengthEndedDisposable.Dispose();
				PlayLengthHandler.Unload();
			}
		}

		private Task<PreparedContent<T>> PrepareContentAsync(IContentStructureSettings<T> content, bool hurryUp = false)
		{
			return Task.Factory.StartNew(() =>
			{
				if (!hurryUp)
				{
					Thread.Sleep(500);
				}
				return PrepareContent(content);
			});
		}

		private PreparedContent<T> PrepareContent(IContentStructureSettings<T> content)
		{
			PreparedContent<T> retVal = null;
			DEBUG("PrepareContent: " + content?.Id);
			try
			{
				if (content == null)
					return null;

				if (IsUnloaded)
				{
					return null;
				}

				if ((_currentContent?.ContentDetails != null) && (ContentStructureStorage<T>.Instance.ScheduleControllers.ContainsKey(_currentContent.ContentDetails.Id)) && (_currentContent.ContentDetails.Id == content.Id))
				{
					return _currentContent;
				}

				var converter = new ContentStructureConverter<T>(_prepareContent, Logger);
				retVal = converter.Convert(content, _containerSize);

				if (retVal != null && !retVal.TakenFromCache)
					retVal.Content.PlayingEndedObs().Subscribe(ContentPlayingEnded);

				if (retVal?.Content != null)
				{
					retVal.Content.Volume = VolumeCalculated;
					retVal.Content.IsMuted = IsMuted;
					_followingContent = retVal;
				}

				Dispatcher.Invoke(() =>
				{
					try
					{
						_transitionPresenter.SetFollowingContent(_followingContent.Content.Display);
					}
					catch (Exception ex)
					{
						Logger.LogClientMsg(this, LogType.WARN, ex);
					}
				});

			}
			catch (Exception ex)
			{
				Logger.LogClientMsg(this, LogType.INFO, ex);
				throw new UnableToLoadException(ex);
			}

			DEBUG("PrepareContent END: " + content?.Id);
			return retVal;
		}

		[ThreadSafety(SafetyKind.DispatcherThread, "Muze byt volano jak z vedlejsiho, tak hlavniho vlakna")]
		private void ContentPlayingEnded(Unit v = default(Unit))
		{
			DEBUG("ContentPlayingEnded");
			Dispatcher.Disvoke(() =>
			{
				Defensive.VerifyNotMainThread();
				_noAdvanceUntilNewTask.Wait();
				Dispatcher.CheckedInvoke(MoveToNextContent);
			});
		}

		/// <summary>
		///  Pusti dalsatask a tehdzacne odpocitavat
		/// </summary>
		private async void MoveToNextContent()
		{
			VerifyAccess();
			DEBUG("MoveToNextContent");

			if (_followingContentPreparationTask != null)
			{
				// WhenAny waits without rethrowing, so a faulted task reaches its branch below.
				await Task.WhenAny(_followingContentPreparationTask);
			}

			lock (_moveToNextContentLock)
			{
				if (_followingContentPreparationTask == null)
				{
					if (_schedule.Durable)
					{
						ScheduleEndedDurable();
					}
					else
					{
						ScheduleEnded(false);
					}
				}
				else if (IsTaskFaulted(_followingContentPreparationTask)) //handle faulted task
				{
					DEBUG("MoveToNextContent::Faulted()");
					_followingContentPreparationTask = PrepareContentAsync(_schedule.NextContent);
					_schedule.ItemPlayFinished(_schedule.CurrentContent);
					// nema moc smysl, navazat to na stejnej watchdog
					_followingContentPreparationTask.ContinueWith(_ => { Dispatcher.CheckedInvoke(MoveToNextContent); });
				}
				else
				{
					try
					{
						_noAdvanceUntilNewTask.Reset();

						// now we have to lock also MoveToNextContentDurable
						// because it can finish Schedule, which creates new _followingContentPreparationtask
						// and for the future
						// Two locks aquisitions before one release make me dizzy
						lock (_durableLock)
						{
							if (_schedule.Durable)
							{
								if (!MoveToNextContentDurable())
									return;
							}
							else
							{
								MoveToNextContentImpl();
							}
						}

						if (_schedule.NextContent != null)
						{
							_followingContentPreparationTask = PrepareContentAsync(_schedule.NextContent);
						}
						else
						{
							_followingContentPreparationTask = null;
						}

					}
					catch (Exception ex)
					{
						Logger?.LogClientMsg(this, LogType.WARN, ex);
					}
					finally
					{
						_noAdvanceUntilNewTask.Set();
					}
				}

			}
		}

		/// <summary>
		/// Pushing Durable schedul forward. 
		/// </summary>
		/// <returns>True if following task created sucessfuly</returns>
		private bool MoveToNextContentDurable()
		{
			if (_cutCounter == _schedule.Cut)
			{
				IsPaused = true;
				ScheduleEnded(false);
				_cutCounter = 0;
				return false;
			}

			_cutCounter++;
			MoveToNextContentImpl();
			return true;
		}

		private void MoveToNextContentImpl()
		{
			if (IsUnloaded)
			{
				return;
			}

			UnloadContent(_precedingContent);

			_followingContent = _followingContentPreparationTask.Result;

			DEBUG("MoveToNextContentImpl: " + _followingContent?.ContentDetails?.Id);

			if (_followingContent != null && _followingContent == _currentContent)
			{
				_currentContent.Content.Stop();

				var len = _followingContent.ContentDetails?.Length;
				_followingContent.Content.Start(len); // there is a lag

				_schedule.ItemPlayFinished(_schedule.CurrentContent);

				_precedingContent = _currentContent;
				_currentContent = _followingContent;
				return;
			}

			if (!IsUnloaded)
			{
				if (_followingContent?.ContentDetails != null && _followingContent.Content != null)
				{
					var length = _followingContent.ContentDetails?.Length;
					try
					{
						_followingContent.Content.Start(length); //there is a lag

						_transitionPresenter.Advance();
					}
					catch (InvalidOperationException e)
					{
						// Tohle by se nemelo moc stavat - je to osetreni chyby v PresentationCore.dll
						Logger?.Error(this, e);
					}
					catch (Exception ex)
					{
						Logger.Error(this, ex, nameof(ScheduleController<T>) + " " + nameof(MoveToNextContentImpl));
					}

				}
			}

			if (_currentContent?.Content != null)
			{
				_currentContent.Content.Stop();

				var capture = _currentContent;
				if (!capture.Content.IsPaused)
					_whenTransitionEnded.Do(() => UnloadContent(capture));
			}

			if (!IsUnloaded)
			{
				if (_currentContent != null)
				{
					_schedule.ItemPlayFinished(_schedule.CurrentContent);
					_precedingContent = _currentContent;
				}

				if (_followingContent != null)
				{

					if (_currentContent != null)
					{

						try
						{
							Logger.LogClientMsg(this, LogType.DEBUG,
								$"Old content: {_currentContent.ContentDetails.Name} -> New content: {_followingContent.ContentDetails.Name}");
						}
						catch
						{
						}
					}

					_currentContent = _followingContent;

					if (_currentContent?.Content != null)
					{
						_currentContent.Content.Volume = VolumeCalculated;
					}
					if (_currentContent?.Content != null)
					{
						_currentContent.Content.IsMuted = IsMuted;
					}
				}
			}
		}

		private static void UnloadContent(PreparedContent<T> content)
		{
			// pokud content existuje u nově reimportnutého schedulu tak ho nebude ničit.
			if ((content?.ContentDetails != null) &&
				(!ContentStructureStorage<T>.Instance.ScheduleControllers
					.ContainsKey(content.ContentDetails.Id)))
			{
				content.Content.Unload();
			}
		}

		private void SavePlaylistState()
		{
		}

		private void DEBUG(string message)
		{
		}

		#endregion

		/// <summary>
		/// Runs queued callbacks once the given event is raised.
		/// </summary>
		private class When
		{
			private readonly List<Action> _callbacks = new List<Action>();
			private readonly object _callbacksLock = new object();

			[ThreadSafety(SafetyKind.ThreadSafe)]
			public When(object source, string eventName)
			{
				var eventInfo = source.GetType().GetEvent(eventName);
				var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, "EventInvoked");
				eventInfo.AddEventHandler(source, handler);
			}

			[ThreadSafety(SafetyKind.ThreadSafe)]
			public void Do(Action callback)
			{
				lock (_callbacksLock)
				{
					_callbacks.Add(callback);
				}
			}

			[ThreadSafety(SafetyKind.ThreadSafe)]
			private void EventInvoked(object sender, EventArgs eventArgs)
			{
				Action[] callbacks;
				lock (_callbacksLock)
				{
					callbacks = _callbacks.ToArray();
					_callbacks.Clear();
				}
				foreach (var callback in callbacks)
				{
					callback();
				}
			}
		}
	}
}
