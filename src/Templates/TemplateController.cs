/*
 * Drives a template's regions as one playable content item. On first Start it builds one prepared
 * content per region, places each display into its region on the template's dispatcher, starts the
 * visible ones and feeds their end streams into a PlayLengthHandler, whose end signal is
 * republished by PlayingEndedObs. Pause, mute and volume are applied to every prepared content,
 * with volume scaled by the template's own volume. A shared static visibility registry makes
 * regions show or hide at run time. Media start and stop events mute and unmute a "hiddenPlayer"
 * region, and Unload tears everything down once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvalor.Client.Common;
using Lorvalor.Client.Common.Attributes;
using Lorvalor.Client.Common.Attributes.Enums;
using Lorvalor.Client.Common.Utils;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Log;
using Lorvalor.Client.Configuration.Types.Media;
using Lorvalor.Client.Configuration.Types.Settings;
using Lorvalor.Client.Modules.ClientInterface.Content;
using Lorvalor.Client.Modules.Events;
using Lorvalor.Client.Modules.Events.Events;
using Lorvalor.Client.Modules.Interfaces.Base;
using Lorvalor.Client.Modules.Interfaces.Base.Content;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;

// ReSharper disable RedundantUsingDirective
using System.Reactive;
using System.Reactive.Subjects;
// ReSharper restore RedundantUsingDirective

namespace Lorvalor.Client.Modules.ClientInterface.Templates
{
    /// <summary>
    /// Being a DependencyObject ties the controller to the thread that created it, and most members
    /// call VerifyAccess, so they must run on that thread.
    /// </summary>
    public class TemplateController<T> : DependencyObject, IContent where T : IContentSettings, IEquatable<T>
    {
        /// <summary>
        /// Ids of non-hidden media elements now playing with sound, guarded by _hiddenContentLock;
        /// the hidden content stays muted while this list is non-empty.
        /// </summary>
        private readonly List<string> _activeElementsWithSound;
        /// <summary>
        /// Null until the first PrepareContent and set back to null by Unload; every member that
        /// reads it checks for null first.
        /// </summary>
        public Dictionary<TemplateRegion<T>, PreparedContent<T>> _contents;
        /// <summary>
        /// Controller-level factor, 1 by default, which VolumeCalculated multiplies by the
        /// template's volume.
        /// </summary>
        private double _volume = 1;
        /// <summary>
        /// Set only when a region's content is named "hiddenPlayer" and
        /// GlobalSettings.HiddenContentMuting is on.
        /// </summary>
        private PreparedContent<T> _hiddenContent;

        /// <summary>
        /// Set once under _unloadLock, so Unload runs its teardown a single time and Start and
        /// PrepareContent stop after it.
        /// </summary>
        private bool _isUnloaded;

        private bool _paused;
        private readonly Subject<Unit> _playingEndedSubj;

        /// <summary>
        /// Region factory handed to a new ContentStructureConverter for each region in
        /// PrepareContent.
        /// </summary>
        private readonly Func<ContentInputs<T>, IContent> _prepareContentMethod;
        private readonly object _hiddenContentLock;
        private readonly Template<T> _template;
        private readonly object _unloadLock;

        public UIElement Display
        {
            get
            {
                this.VerifyAccess();
                UIElement element = null;

                if (_template != null)
                    element = _template.Display;

                return element;
            }
        }

        public ILogger Logger { get; }

        private PlayLengthHandler PlayLengthHandler { get; set; }

        public bool IsPaused
        {
            get { return _paused; }

            set
            {
                if (PlayLengthHandler != null)
                    PlayLengthHandler.Paused = value;

                // Pausing before the first Start only updates the flag, because neither the
                // handler nor the contents exist yet.
                _contents?.Values.ToList().ForEach(pc => pc.Content.IsPaused = value);

                _paused = value;
            }
        }

        public double Volume
        {
            get { return _volume; }

            set
            {
                _volume = value;
                // Each content gets the combined value; for example, Volume 0.5 with a template
                // volume of 0.8 sets 0.4 on every content.
                _contents?.Values.ToList().ForEach(pc =>
                {
                    if (pc.Content != null)
                        pc.Content.Volume = VolumeCalculated;
                });
            }
        }

        private double VolumeCalculated
        {
            get { return Volume*_template.Volume; }
        }

        public bool IsMuted
        {
            get
            {
                // True only when every prepared content is muted; an unprepared or empty set
                // reports false.
                if (_contents != null && _contents.Count > 0)
                    return _contents.Values.All(pc => pc.Content.IsMuted);

                return false;
            }
            set { _contents?.Values.ToList().ForEach(pc => pc.Content.IsMuted = value); }
        }

        public TimeSpan PlayingTime
        {
            get
            {
                // Zero until Start has created a handler.
                if (PlayLengthHandler != null)
                    return PlayLengthHandler.RunningTime;

                return TimeSpan.Zero;
            }
        }

        public TemplateController(Template<T> template, Func<ContentInputs<T>, IContent> getContentReadyMethod, ILogger logger)
        {
            Defensive.VerifyMainThread();

            _playingEndedSubj = new Subject<Unit>();
            _template = template;
            _prepareContentMethod = getContentReadyMethod;
            Logger = logger;
            PlayLengthHandler = null;
            _unloadLock = new object();
            _hiddenContentLock = new object();
            _activeElementsWithSound = new List<string>();

            // Subscribes to a static event, which keeps this instance reachable until Unload
            // removes the handler.
            TemplateRegionsVisibility.Changed += TemplateRegionsVisibilityOnChanged;
        }

        public IObservable<Unit> PlayingEndedObs()
        {
            return _playingEndedSubj;
        }

        /// <summary>
        /// The nonstop flag is not used; only the length reaches the handler.
        /// </summary>
        void IContent.Start(PlayLength length, bool nonstop)
        {
            this.VerifyAccess();

            Start(length);
        }

        void IContent.Stop()
        {
            this.VerifyAccess();

            Stop();
        }

        public void Unload()
        {
            this.VerifyAccess();

            // The check and the set share one lock, so when calls race only the first one goes on
            // to tear down.
            lock (_unloadLock)
            {
                if (_isUnloaded)
                    return;

                _isUnloaded = true;
            }

            TemplateRegionsVisibility.Changed -= TemplateRegionsVisibilityOnChanged;
            // These two unsubscribes mirror the subscriptions that PrepareContent makes for a
            // hidden player.
            EventBus.Instance.UnsubscribeFromEvent<MediaElementStartEvent>(HandleStartingMediaElement);
            EventBus.Instance.UnsubscribeFromEvent<MediaElementStopEvent>(HandleEndingMediaElement);

            if (PlayLengthHandler != null)
                PlayLengthHandler.Unload();

            //This needs to be in place because otherwise we will get wrong thread access
            if (_template?.Display != null)
            {
                // Invoke is synchronous, so the region children are detached on the UI thread
                // before the contents below are unloaded; any failure is logged instead of thrown.
                _template.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        _template.Regions.ForEach(tr => tr.Display.Child = null);
                        _template.Display.Child = null;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogClientMsg(this, LogCriteria.Type.Fault, ex);
                    }
                })
                );
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            // This has to be done in order for the GC to remove the content supporting the media elements
            // ReSharper disable once PossibleNullReferenceException
            _contents?.Values.ToList().ForEach(pc => pc.Content.Unload());

            // If Start is called after this, PrepareContent makes a new empty dictionary and then
            // returns because of the unload flag, so nothing plays.
            _contents = null;
        }

        [Obsolete]
        public Tuple<IContentStructureSettings<MModuleSettings>, PreparedContent<MModuleSettings>> ChangeContent(string presentationRegionModuleId, IContentStructureSettings<MModuleSettings> item1, PreparedContent<MModuleSettings> item2)
        {
            this.VerifyAccess();

            // Calling this always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method will apply the visibility of the current region
        /// </summary>
        [ThreadSafety(SafetyKind.UIThread)] //This method will be initiated from a thread, but the method to be called must be UI Thread
        private static void ApplyRegionVisibility(TemplateRegion<T> region, [CanBeNull] PreparedContent<T> content)
        {
            // A region whose name the registry has never received counts as visible.
            var isVisible = TemplateRegionsVisibility.IsVisible(region);

            // Acts only when the current Visibility differs from the registry, so repeated
            // notifications do not restart content.
            if((region.Display.Visibility == Visibility.Visible) != isVisible)
            {
                if (isVisible)
                {
                    Console.WriteLine("Showing region "+region.Name);
                    // A region that is shown again restarts its content with a default PlayLength
                    // and nonstop; a hidden region has its content stopped.
                    content?.Content.Start(new PlayLength(), true);
                    region.Display.Visibility = Visibility.Visible;
                }
                else
                {
                    Console.WriteLine("Hiding region " + region.Name);
                    content?.Content.Stop();
                    region.Display.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TemplateRegionsVisibilityOnChanged(object sender, EventArgs eventArgs)
        {
            // Raised from whatever thread published the visibility event; Invoke blocks that
            // thread until the UI thread has applied the change.
            _template.Dispatcher.Invoke(new Action(ApplyRegionsVisibility));
        }

        /// <summary>
        /// This method will apply the visibility of all regions
        /// </summary>
        [ThreadSafety(SafetyKind.UIThread)] //This method will be initiated from a thread, but the method to be called must be UI Thread
        private void ApplyRegionsVisibility()
        {
            VerifyAccess();

            if (_contents != null )
            {
                foreach (var region in _contents.Keys)
                {
                    // Passes each region's own content, so a change of state also starts or stops
                    // that content.
                    ApplyRegionVisibility(region, _contents.ContainsKey(region) ? _contents[region] : null);
                }
            }
        }

        private void PrepareContent()
        {
            //If contents have been prepared we should skip this
            if (_contents != null)
                return;

            // Assigned before the unload check, so after Unload the dictionary stays non-null but
            // empty.
            _contents = new Dictionary<TemplateRegion<T>, PreparedContent<T>>();

            lock (_unloadLock)
            {
                if (_isUnloaded)
                    return;
            }

            if (_template == null)
                return;

            _contents.Clear();

            foreach (var region in _template.Regions)
            {
                try
                {
                    var converter = new ContentStructureConverter<T>(_prepareContentMethod, Logger);

                    var ready = converter.Convert(region.RegionContent, region.Size, nonstop: true);

                    // A region whose conversion returns null gets no entry and no display.
                    if (ready == null)
                        continue;

                    if (ready.Content != null)
                    {
                        ready.Content.Volume = VolumeCalculated;
                    }


                    // Hidden-player muting is wired up only here, so these subscriptions exist
                    // only for a template that has such a region.
                    if (ready.ContentDetails.Name == "hiddenPlayer" &&
                        GlobalSettings.Instance.HiddenContentMuting)
                    {
                        _hiddenContent = ready;

                        EventBus.Instance.SubscribeToEvent<MediaElementStartEvent>(SubscribingModules.All, HandleStartingMediaElement);
                        EventBus.Instance.SubscribeToEvent<MediaElementStopEvent>(SubscribingModules.All, HandleEndingMediaElement);
                    }

                    // Add throws on a duplicate region; the outer catch then logs it and the loop
                    // continues.
                    _contents.Add(region, ready);

                    if (region.RegionContent != null && region.RegionContent.UsedContent.Count > 0)
                    {
                        try
                        {
                            // Only enumerates the first item, so any exception from the
                            // used-content collection is logged here and does not abort the
                            // region.
                            region.RegionContent.UsedContent.First();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogClientMsg(this, LogCriteria.Type.Fault, ex);
                        }
                    }

                    // Runs synchronously on the template's dispatcher; passing null content only
                    // sets Visibility, because Start later starts the visible contents.
                    _template.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            region.Content = ready.Content.Display;
                            ApplyRegionVisibility(region, null);
                        }
                        catch (Exception exception)
                        {
                            Logger.LogClientMsg(this, LogCriteria.Type.Fault, exception);
                        }
                    })
                    );
                }
                catch (Exception ex)
                {
                    // A failure in one region is logged and a dump is attempted, and preparation
                    // continues with the next region.
                    Logger.Error(this, ex, "Region prepare");
                    DumpCreator.TryCreate();
                }
            }

            foreach (var kvp in _contents)
            {
                // Each content gets the aggregate IsMuted, which is re-read on each pass; with one
                // muted and one unmuted content it is false, so both end up unmuted.
                kvp.Value.Content.IsMuted = IsMuted;
            }
        }

        private void HandleStartingMediaElement(MediaElementStartEvent ev)
        {
            // We don't want to mute the hidden content itself.
            if (ev.Id.Contains("hiddenPlayer"))
                return;

            lock (_hiddenContentLock)
            {
                // Only events with sound are counted, and an id already in the list is ignored, so
                // each id is counted once.
                if (!ev.HasSound || _activeElementsWithSound.Contains(ev.Id)) return;

                _activeElementsWithSound.Add(ev.Id);
                if (_hiddenContent?.Content != null)
                    _hiddenContent.Content.IsMuted = true;
            }
        }

        private void HandleEndingMediaElement(MediaElementStopEvent ev)
        {
            // We don't want to mute the hidden content itself.
            if (ev.Id.Contains("hiddenPlayer"))
                return;

            lock (_hiddenContentLock)
            {
                if (!_activeElementsWithSound.Contains(ev.Id)) return;

                _activeElementsWithSound.Remove(ev.Id);
                // The hidden content is unmuted only when the last sound element ends; for
                // example, if A and B start and A stops, the count is 1 and it stays muted until B
                // stops.
                if (_activeElementsWithSound.Count != 0) return;

                if (_hiddenContent?.Content != null)
                    _hiddenContent.Content.IsMuted = false;
            }
        }

        private void Start(PlayLength length)
        {
            this.VerifyAccess();

            PrepareContent();

            // A quick check without the lock; it is repeated under the lock because Unload can set
            // the flag in between.
            if (_isUnloaded)
                return;

            lock (_unloadLock)
            {
                if (_isUnloaded)
                    return;

                // Only visible regions start, each with its details' length, or a default
                // PlayLength when the details are null.
                _contents?.Where(kvp => TemplateRegionsVisibility.IsVisible(kvp.Key))
                    .Select(kvp => kvp.Value)
                    .ToList().ForEach(ci => ci.Content.Start(ci.ContentDetails?.Length ?? new PlayLength(), true));

                // A new handler is made on each Start, and its end signal is forwarded to
                // PlayingEndedObs subscribers.
                PlayLengthHandler = new PlayLengthHandler(length, Logger);
                PlayLengthHandler.EndedObs().Subscribe(v => _playingEndedSubj.OnNext(v));

                // The handler receives the end streams of all contents, including those in hidden
                // regions.
                PlayLengthHandler.Start(_contents?.Select(kvp => kvp.Value.Content.PlayingEndedObs()).ToList());
            }
        }

        private void Stop()
        {
            this.VerifyAccess();

            // The handler is kept after Stop, so PlayingTime still reports its running time.
            PlayLengthHandler?.Stop();

            _contents?.Values.ToList().ForEach(ci => ci.Content.Stop());
        }
    }
}
