using System;
using System.Reactive;
using System.Windows;
using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using LogType = Lorvalor.Client.Configuration.Types.Log.LogCriteria.Type;

namespace Lorvalor.Client.Modules.Interfaces.Base.Interfaces
{
    /// <summary>
    /// Content that plays on the display.
    /// </summary>
    public interface IContent
    {
        UIElement Display { get; }

        double Volume { get; set; }

        bool IsMuted { get; set; }

        bool IsPaused { get; set; }

        /// <summary>
        /// How long the content has played.
        /// </summary>
        TimeSpan PlayingTime { get; }

        /// <summary>
        /// Fires when the content has played to its end.
        /// </summary>
        IObservable<Unit> PlayingEndedObs();

        void Start(PlayLength length, bool nonstop = true);

        void Stop();

        void Unload();
    }

    /// <summary>
    /// A content structure made ready to play: a simple content, a template or a playlist.
    /// </summary>
    public interface IContentStructure<T> where T : IContentSettings
    {
        string Id { get; }

        string Name { get; }

        PlayLength Length { get; }

        double Volume { get; }
    }

    public interface ILogger : INiceLogger
    {
        void LogClientMsg(object sender, LogType type, Exception ex);

        void LogClientMsg(object sender, LogType type, string message);

        void Error(object sender, Exception ex, string message);
    }
}
