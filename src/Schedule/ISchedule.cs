/*
 * Contract for a playlist-like content structure that exposes its current and next content and
 * accepts notice of finished items. It also signals the end of the playlist through an observable
 * and can save, restore or jump its playback state.
 */
using System;
using System.Reactive;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface ISchedule<T> : IContentStructure<T> where T : IContentSettings
    {
        /// <summary>
        /// When true, ContentStructureConverter shares one ScheduleController per Id through
        /// ContentStructureStorage.
        /// </summary>
        bool Durable { get; }

        int Cut { get; }


        FadingSettings Fading { get; }

        IContentStructureSettings<T> CurrentContent{get;}

        IContentStructureSettings<T> NextContent { get; }

        /// <summary>
        /// Reset pocitadla prehranych obsahu (a tim i nezobrazeni nahradnich obrazku)
        /// </summary>
        void Reset();


        void ItemPlayFinished(IContentStructureSettings<T> content);

        IObservable<Unit> playlistFinishedObs();

        string SavePlaylistState();

        void LoadPlaylistState(string playlistState);

        void JumpInTime(TimeSpan time);
    }
}
