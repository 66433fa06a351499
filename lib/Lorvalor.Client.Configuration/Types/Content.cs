/*
 * SimpleContentSettings presents a single content item as a content structure, so one item can
 * stand wherever a template or playlist could. Id, Name and Length are read through to the item,
 * and UsedContent is a one-element list of it. StaticContentSettings wraps any structure that is
 * shown over another.
 */
using System;
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Interfaces;

namespace Lorvalor.Client.Configuration.Types.Content
{
    /// <summary>
    /// A single content item; its id, name and play length are the item's.
    /// </summary>
    public class SimpleContentSettings<T> : IContentStructureSettings<T> where T : IContentSettings
    {
        public T Item { get; }

        /// <summary>
        /// Id, Name and Length read Item on every call, so a null item makes each of them throw.
        /// </summary>
        public string Id => Item.Id;

        public string Name => Item.Name;

        public List<string> Tags { get; }

        public List<MediaPlan> MediaPlan { get; }

        public PlayLength Length => Item.Length;

        public double Transparency { get; }

        public double Volume { get; }

        public string MimeType { get; }

        /// <summary>
        /// The only settable property; the constructor leaves it null until a caller assigns it.
        /// </summary>
        public Uri MediumUri { get; set; }

        public StaticContentSettings<T> StaticContent { get; }

        /// <summary>
        /// A new list is built on every read, so adding to or removing from the returned list never
        /// changes the item.
        /// </summary>
        public List<T> UsedContent => new List<T> { Item };

        public SimpleContentSettings(T item, List<string> tags, List<MediaPlan> mediaPlan, double transparency, double volume, string mimeType, StaticContentSettings<T> staticContent)
        {
            Item = item;
            Tags = tags;
            MediaPlan = mediaPlan;
            Transparency = transparency;
            Volume = volume;
            MimeType = mimeType;
            StaticContent = staticContent;
        }
    }

    /// <summary>
    /// Content shown over a structure for the whole of its playing.
    /// </summary>
    public class StaticContentSettings<T> where T : IContentSettings
    {
        public IContentStructureSettings<T> Content { get; }

        public StaticContentSettings(IContentStructureSettings<T> content)
        {
            Content = content;
        }
    }
}
