using System;
using System.Windows;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface IVisual : IDisposable
    {
        UIElement UIElement { get; }

        /// <summary>
        /// Must be raised at the end of the visual using method Play
        /// </summary>
        event EventHandler VisualEnded;

        /// <summary>
        /// Must be raised when the visual service (e.g. AudioService) fades in or fades out
        /// </summary>
        event VolumeHandler VolumeChange;

        /// <summary>
        /// Must be raised right after starting playing scheduled item
        /// </summary>
        event EventHandler PlayingScheduledItem;

        /// <summary>
        /// Must be raised right after starting playing unscheduled item (e.g. image between videos)
        /// </summary>
        event EventHandler PlayingUnscheduledItem;

        event LogHandler ItemEnded;

        void Play(bool playMuted);

        bool HasSound { get; set; }

        void Mute();

        void Unmute();
    }
}
