/*
 * Snapshot of a SimpleContentSettings: every property has a private setter and is assigned only in
 * the constructor. Tags and MediaPlan share the settings' list objects rather than copies, so
 * later changes to those lists show through here.
 */
using System;
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;

namespace Lorvalor.Client.Modules.ClientInterface.Content
{
    /// <summary>
    /// Trida je obdoba SimpleContentSettings.
    /// </summary>
    public class SimpleContent<T> : IContentStructure<T> where T : IContentSettings, IEquatable<T>
    {
        public T Item { get; private set; }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public List<string> Tags { get; private set; }

        public List<MediaPlan> MediaPlan { get; private set; }

        public PlayLength Length { get; private set; }

        public double Transparency { get; private set; }

        public double Volume { get; private set; }

        public string MimeType { get; private set; }

        public Uri MediumUri { get; private set; }

        public StaticContentSettings<T> StaticContent { get; private set; }


        public SimpleContent(SimpleContentSettings<T> settings)
        {
            // With null settings, every property keeps its default, so reference-typed ones are
            // null and Transparency and Volume are zero. ContentStructureConverter never passes
            // null here, because it handles null settings earlier.
            if (settings != null)
            {
                Item = settings.Item;
                Id = settings.Id;
                Name = settings.Name;
                Tags = settings.Tags;
                MediaPlan = settings.MediaPlan;
                Length = settings.Length;
                Transparency = settings.Transparency;
                Volume = settings.Volume;
                MimeType = settings.MimeType;
                MediumUri = settings.MediumUri;
                StaticContent = settings.StaticContent;
            }
        }

    }
}
