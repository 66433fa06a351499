/*
 * Steps through a fixed list of content items in order, skipping every item whose media plan
 * AllowedByMediaPlan rejects at that moment. SetContent is the one place that recomputes the
 * cursor, CurrentContent and the look-ahead NextContent, and the constructor, Reset and
 * ItemPlayFinished all go through it. When advancing passes the last allowed item, CurrentContent
 * becomes null and every subscriber of playlistFinishedObs receives a Unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;
using Lorvalor.Client.Common.Interfaces;

using System.Reactive.Subjects;
using System.Reactive;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public class SequencePlaylist<T> : ScheduleBase<T>, ISchedule<T>, IContentStructure<T> where T:IContentSettings
    {
        protected List<IContentStructureSettings<T>> PlaylistContent { get; set; }

        public IContentStructureSettings<T> NextContent { get; protected set; }
        public IContentStructureSettings<T> CurrentContent { get; protected set; }
        /// <summary>
        /// Index of CurrentContent in PlaylistContent; once past the end it is Count or larger and
        /// keeps growing with each advance.
        /// </summary>
        protected int _cursor;

        private readonly Subject<Unit> _playlistFinishedSubj = new Subject<Unit>();

        public bool Durable { get; private set; }
        public int Cut { get; private set; }

        public List<T> UsedContent
        {
            get { throw new NotImplementedException(); }
        }

        public string MimeType
        {
            get { throw new NotImplementedException(); }
        }

        public Uri MediumUri
        {
            get { throw new NotImplementedException(); }
        }

        internal SequencePlaylist(ScheduleSettings<T> sett)
            : base( sett )
        {
            PlaylistContent = new List<IContentStructureSettings<T>>();
            Durable = sett.Durable;
            Cut = sett.Cut;
        }

        public SequencePlaylist( SequencePlaylistSettings<T> sett )
            : base(sett)
        {
            PlaylistContent = new List<IContentStructureSettings<T>>(sett.Sequence);

            Durable = sett.Durable;
            Cut = sett.Cut;
             
            CurrentContent = PlaylistContent.FirstOrDefault();
            NextContent = null;
            
            // Replaces the first-item guess above with the first allowed item; with an empty list
            // SetContent returns at once and CurrentContent stays null.
            _cursor = SetContent(0);
        }

        public IObservable<Unit> playlistFinishedObs()
        {
            return _playlistFinishedSubj;
        }

        public void ItemPlayFinished(IContentStructureSettings<T> content)
        {
            // Advances from the stored index, not from the item passed in.
            _cursor = SetContent(_cursor + 1);

            // Example: with three items where only the first is allowed, finishing it calls
            // SetContent(1), which finds nothing, so CurrentContent is null and the subject fires.
            if (CurrentContent == null)
                _playlistFinishedSubj.OnNext(new Unit());
        }

        public void Reset()
        {
            CurrentContent = PlaylistContent.FirstOrDefault();
            NextContent = null;

            _cursor = SetContent(0);
        }

        public string SavePlaylistState()
        {
            throw new NotImplementedException();
        }

        public void LoadPlaylistState(string playlistState)
        {
            throw new NotImplementedException();
        }

        public void JumpInTime(TimeSpan time)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Makes the first allowed item at or after index current and the next allowed item after
        /// it NextContent, null if there is none. Returns the index it stopped at, which is at
        /// least Count when no allowed item is left. Example: four items with item 1 disallowed,
        /// SetContent(1) skips to 2, makes item 2 current and item 3 next if allowed, and returns
        /// 2.
        /// </summary>
        protected int SetContent(int index)
        {
            // An empty list leaves both properties untouched and returns index unchanged.
            if ( PlaylistContent.Count <= 0 )
            {
                return index;
            }

            IContentStructureSettings<T> current = null;

            while (current == null)
            {
                if (PlaylistContent.Count <= index)
                {
                    break;
                }

                if (CheckMediaPlanValidity(PlaylistContent[index].MediaPlan))
                    current = PlaylistContent[index];
                else
                    index++;
            }

            IContentStructureSettings<T> preview = null;

            if (current != null)
            {
                int pos = index + 1;
                while (preview == null)
                {
                    if (PlaylistContent.Count <= pos)
                    {
                        break;
                    }

                    if (CheckMediaPlanValidity(PlaylistContent[pos].MediaPlan))
                        preview = PlaylistContent[pos];
                    else
                        pos++;
                }
            }

            CurrentContent = current;
            NextContent = preview;

            return index;
        }
        private bool CheckMediaPlanValidity(List<Lorvalor.Client.Configuration.Types.MediaPlan> mediaPlan)
        {
            return AllowedByMediaPlan(mediaPlan);
        }

        
    }
}
