namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Subjects;

    using Lorvalor.Client.Configuration.Interfaces;
    using Lorvalor.Client.Configuration.Types;
    using Lorvalor.Client.Configuration.Types.Schedule;
    using Lorvalor.Client.Modules.ClientInterface.Exceptions;

    #endregion

    /// <summary>
    /// The dynamic playlist.
    /// </summary>
    public class DynamicPlaylist<T> : ScheduleBase<T>, ISchedule<T>
        where T : IContentSettings
    {
        private readonly DynamicScheduler<PlaylistItem> scheduler;

        private List<DynamicContentSettings<T>> PlaylistContent { get; set; }

        private List<string> ExclusiveTags { get; set; }

        /// <summary>
        /// Gets the NextContent.
        /// </summary>
        public IContentStructureSettings<T> NextContent { get; private set; }

        /// <summary>
        /// Gets the CurrentContent.
        /// </summary>
        public IContentStructureSettings<T> CurrentContent { get; private set; }

        /// <summary>
        /// Gets a value indicating whether Durable.
        /// </summary>
        public bool Durable { get; private set; }

        /// <summary>
        /// Gets the Cut.
        /// </summary>
        public int Cut { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPlaylist"/> class.
        /// </summary>
        /// <param name="sett">
        /// The sett.
        /// </param>
        public DynamicPlaylist(DynamicPlaylistSettings<T> sett)
            : base(sett)
        {
            playlistFinishedSubj = new Subject<Unit>();
            PlaylistContent = sett.PlaylistContent;
            ExclusiveTags = sett.ExclusiveTags;
            Durable = sett.Durable;
            Cut = sett.Cut;
            
            // translate to shedulable
            var list = PlaylistContent.Select(CreatePlaylistItem).ToList();

            // engage the scheduler
            this.scheduler = new DynamicScheduler<PlaylistItem> { Schedule = list };

            // create first content
            try
            {
                var id = scheduler.ScheduleNext().Id;
                NextContent = PlaylistContent.First(dcs => dcs.Content.Id == id).Content;
                // fire next track hint for first track
                ItemPlayFinished(NextContent);
            } catch {
                //ignored
            }
        }

        /// <summary>
        /// The get content ahead.
        /// </summary>
        /// <param name="itemsAhead">
        /// The items ahead.
        /// </param>
        /// <returns>
        /// The <see cref="IContentStructureSettings"/>.
        /// </returns>
        /// <exception cref="CannotLookAheadException">
        /// Oops
        /// </exception>
        public IContentStructureSettings<T> GetContentAhead(int itemsAhead)
        {
            if (itemsAhead == 0)
            {
                return CurrentContent;
            }

            if (itemsAhead == 1)
            {
                return NextContent;
            }

            if (itemsAhead < 0)
            {
                throw new ArgumentException();
            }
            
            throw new CannotLookAheadException();
        }

        /// <summary>
        /// The playlist finished obs.
        /// </summary>
        /// <returns>
        /// The <see cref="IObservable"/>.
        /// </returns>
        public IObservable<Unit> playlistFinishedObs()
        {
            return playlistFinishedSubj;
        }

        private readonly Subject<Unit> playlistFinishedSubj;

        /// <summary>
        /// The item play finished.
        /// </summary>
        /// <param name="content">
        /// The content.
        /// </param>
        public void ItemPlayFinished(IContentStructureSettings<T> content)
        {
            // obtain new playback info
            CurrentContent = NextContent;

            // fill the buffer
            var next = scheduler.ScheduleNext();

            if (next != null)
            {
                var id = next.Id;
                NextContent = PlaylistContent.First(dcs => dcs.Content.Id == id).Content;
            }
            else
            {
                NextContent = null;
            }

            if (CurrentContent == null)
                playlistFinishedSubj.OnNext(new Unit());
        }

        public void Reset() {
            ItemPlayFinished(CurrentContent);
        }

        /// <summary>
        /// The save playlist state.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string SavePlaylistState()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The load playlist state.
        /// </summary>
        /// <param name="playlistState">
        /// The playlist state.
        /// </param>
        public void LoadPlaylistState(string playlistState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The jump in time.
        /// </summary>
        /// <param name="time">
        /// The time.
        /// </param>
        /// <exception cref="NotImplementedException">
        /// not yet
        /// </exception>
        public void JumpInTime(TimeSpan time)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the UsedContent.
        /// </summary>
        public List<T> UsedContent
        {
            get
            {
                throw new NotImplementedException();
            }
        }


        /// <summary>
        /// Gets the MimeType.
        /// </summary>
        public string MimeType
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Gets the MediumUri.
        /// </summary>
        public Uri MediumUri
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Creates a playlist item from the content settings.
        /// </summary>
        /// <param name="li">
        /// The li.
        /// </param>
        /// <returns>
        /// The <see cref="PlaylistItem"/>.
        /// </returns>
        private PlaylistItem CreatePlaylistItem(DynamicContentSettings<T> li)
        {
            return new PlaylistItem
                       {
                           Id = li.Content.Id, 
                           ScheduleTime = li.IntervalLength, 
                           SchedulePeriod = TimeSpan.FromSeconds(li.Repeat), 
                           SchedulePriority = li.Priority, 
                           MediaPlans =
                               li.Content.MediaPlan == null
                                   ? null
                                   : new List<IScheduleConstraint>
                                         {
                                             new DayTimeConstraint(
                                                 li.Content.MediaPlan, this.AllowedByMediaPlan, NextScheduleDateTime)
                                         }
                       };
        }
    }
}
