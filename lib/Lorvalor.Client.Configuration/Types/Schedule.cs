using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lorvalor.Client.Configuration.Enums;
using Lorvalor.Client.Configuration.Enums.LocalMedia;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Media;

namespace Lorvalor.Client.Configuration.Types.Schedule
{
    /// <summary>
    /// Settings of a playlist.
    /// </summary>
    public abstract class ScheduleSettings<T> : IContentStructureSettings<T> where T : IContentSettings
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public FadingSettings Fading { get; set; }

        public List<string> Tags { get; set; }

        public List<MediaPlan> MediaPlan { get; set; }

        public PlayLength Length { get; set; }

        public double Transparency { get; set; }

        public double Volume { get; set; } = 1;

        public StaticContentSettings<T> StaticContent { get; set; }

        /// <summary>
        /// A durable playlist keeps its place between two plays of it.
        /// </summary>
        public bool Durable { get; set; }

        /// <summary>
        /// How many items a durable playlist plays at a time.
        /// </summary>
        public int Cut { get; set; }

        public abstract List<T> UsedContent { get; }
    }

    /// <summary>
    /// The fade between two items of a playlist.
    /// </summary>
    public class FadingSettings
    {
    }

    /// <summary>
    /// Plays its items in order.
    /// </summary>
    public class SequencePlaylistSettings<T> : ScheduleSettings<T> where T : IContentSettings
    {
        public List<IContentStructureSettings<T>> Sequence { get; set; } = new List<IContentStructureSettings<T>>();

        public override List<T> UsedContent => Sequence.SelectMany(c => c.UsedContent).ToList();
    }

    /// <summary>
    /// Plays its items once each in random order.
    /// </summary>
    public class ShufflePlaylistSettings<T> : SequencePlaylistSettings<T> where T : IContentSettings
    {
    }

    /// <summary>
    /// Plays its items as often as their periods and priorities ask.
    /// </summary>
    public class DynamicPlaylistSettings<T> : ScheduleSettings<T> where T : IContentSettings
    {
        public List<DynamicContentSettings<T>> PlaylistContent { get; set; } = new List<DynamicContentSettings<T>>();

        public List<string> ExclusiveTags { get; set; }

        public override List<T> UsedContent => PlaylistContent.SelectMany(c => c.Content.UsedContent).ToList();
    }

    public class DynamicContentSettings<T> where T : IContentSettings
    {
        public IContentStructureSettings<T> Content { get; set; }

        /// <summary>
        /// How long the item plays each time.
        /// </summary>
        public TimeSpan IntervalLength { get; set; }

        /// <summary>
        /// Every how many seconds the item plays.
        /// </summary>
        public int Repeat { get; set; }

        /// <summary>
        /// Of two items with the same period, the higher priority plays first.
        /// </summary>
        public int Priority { get; set; }
    }

    /// <summary>
    /// Plays the media files of a local folder.
    /// </summary>
    public class LocalMediaPlaylistSettings<T> : ScheduleSettings<T> where T : IContentSettings
    {
        public string Path { get; }

        public int Limit { get; }

        public LocalMediaSortStrategy SortStrategy { get; }

        public SortDirection SortDirection { get; }

        public int RecursiveDepth { get; }

        public LocalMediaExtensions Extensions { get; }

        public Stretch Stretch { get; }

        public override List<T> UsedContent => new List<T>();

        public LocalMediaPlaylistSettings(string id, string name, string path, PlayLength length, LocalMediaPlaylistSettingsContract contract)
        {
            Id = id;
            Name = name;
            Path = path;
            Length = length;
            Limit = contract.Limit ?? 1000;
            SortStrategy = ParseOr(contract.SortStrategy, LocalMediaSortStrategy.Alphabetical);
            SortDirection = ParseOr(contract.SortDirection, SortDirection.Asc);
            RecursiveDepth = contract.RecursiveDepth ?? 0;
            Extensions = new LocalMediaExtensions(contract.Extensions);
            Stretch = ParseOr(contract.Stretch, Stretch.Uniform);
            Cut = contract.Cut ?? 0;
        }

        private static TEnum ParseOr<TEnum>(string text, TEnum otherwise) where TEnum : struct
        {
            return text == null ? otherwise : (TEnum)Enum.Parse(typeof(TEnum), text, true);
        }
    }

    /// <summary>
    /// The parameters of a local-media medium, as its JSON parameter text holds them; what is
    /// left out takes the default.
    /// </summary>
    [DataContract]
    public class LocalMediaPlaylistSettingsContract
    {
        /// <summary>At most this many files are played; default 1000.</summary>
        [DataMember] public int? Limit { get; set; }

        /// <summary>A LocalMediaSortStrategy name; default Alphabetical.</summary>
        [DataMember] public string SortStrategy { get; set; }

        /// <summary>Asc or Desc; default Asc.</summary>
        [DataMember] public string SortDirection { get; set; }

        /// <summary>How many folder levels below the folder are scanned; default 0.</summary>
        [DataMember] public int? RecursiveDepth { get; set; }

        /// <summary>A Stretch name; default Uniform.</summary>
        [DataMember] public string Stretch { get; set; }

        [DataMember] public int? Cut { get; set; }

        /// <summary>The media kinds that are played; default all, images for 10 seconds.</summary>
        [DataMember] public List<LocalMediaExtensionSettings> Extensions { get; set; }
    }

    [DataContract]
    public class LocalMediaExtensionSettings
    {
        /// <summary>A MediaKind name.</summary>
        [DataMember] public string Kind { get; set; }

        [DataMember] public double Volume { get; set; }

        /// <summary>Seconds that a file plays; 0 plays it until it ends.</summary>
        [DataMember] public int Duration { get; set; }
    }

    /// <summary>
    /// The media kinds that a local-media playlist plays, with the volume and duration of each.
    /// </summary>
    public class LocalMediaExtensions
    {
        private readonly Dictionary<MediaKind, LocalMediaExtensionSettings> _playable;

        public LocalMediaExtensions(List<LocalMediaExtensionSettings> extensions)
        {
            extensions = extensions ?? new List<LocalMediaExtensionSettings>
            {
                new LocalMediaExtensionSettings { Kind = nameof(MediaKind.Image), Volume = 1, Duration = 10 },
                new LocalMediaExtensionSettings { Kind = nameof(MediaKind.Video), Volume = 1 },
                new LocalMediaExtensionSettings { Kind = nameof(MediaKind.Audio), Volume = 1 }
            };
            _playable = extensions.ToDictionary(e => (MediaKind)Enum.Parse(typeof(MediaKind), e.Kind, true));
        }

        public Dictionary<MediaKind, LocalMediaExtensionSettings> GetPlayableMediaKinds()
        {
            return _playable;
        }

        public LocalMediaExtensionSettings Get(MediaKind kind)
        {
            return _playable[kind];
        }
    }
}
