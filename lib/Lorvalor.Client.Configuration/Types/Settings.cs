using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Configuration.Enums;
using Lorvalor.Client.Configuration.Interfaces;

namespace Lorvalor.Client.Configuration.Types.Settings
{
    /// <summary>
    /// A medium: a file or an address that a display module plays, by its mime type.
    /// </summary>
    public class MediumSettings : IContentSettings, IEquatable<MediumSettings>
    {
        public string Id { get; }

        public string Name { get; }

        public string FilePath { get; }

        public Uri UriPath { get; }

        public MediumParameters Parameters { get; }

        public string MimeType { get; }

        public Stretch Stretch { get; }

        public double Transparency { get; }

        public PlayLength Length { get; }

        public List<string> Tags { get; }

        public double Volume { get; }

        public MediumSettings(string id, string name, string filePath, string uri, MediumParameters parameters, string mimeType,
            Stretch stretch, double transparency, PlayLength length, List<string> tags, double volume)
        {
            Id = id;
            Name = name;
            FilePath = filePath;
            UriPath = new Uri(uri);
            Parameters = parameters;
            MimeType = mimeType;
            Stretch = stretch;
            Transparency = transparency;
            Length = length;
            Tags = tags;
            Volume = volume;
        }

        public bool Equals(MediumSettings other)
        {
            return other != null && Id == other.Id && UriPath == other.UriPath && MimeType == other.MimeType;
        }
    }

    /// <summary>
    /// The parameters of a medium, as JSON text.
    /// </summary>
    public class MediumParameters
    {
        public string Json { get; }

        public MediumParameters(string json)
        {
            Json = json;
        }

        /// <summary>
        /// Reads the parameters into a data contract; with no text, or text that does not read
        /// (which is logged), it is the contract's defaults.
        /// </summary>
        public TContract EmitContract<TContract>(INiceLogger logger) where TContract : new()
        {
            if (string.IsNullOrWhiteSpace(Json))
                return new TContract();

            try
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Json)))
                {
                    return (TContract)new DataContractJsonSerializer(typeof(TContract)).ReadObject(stream);
                }
            }
            catch (Exception ex)
            {
                logger.Error(this, ex);
                return new TContract();
            }
        }
    }

    /// <summary>
    /// A module shown as content.
    /// </summary>
    public class MModuleSettings : IContentSettings, IEquatable<MModuleSettings>
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public PlayLength Length { get; set; }

        public bool Equals(MModuleSettings other)
        {
            return other != null && Id == other.Id;
        }
    }

    /// <summary>
    /// Settings of the whole client.
    /// </summary>
    public class GlobalSettings
    {
        public static GlobalSettings Instance { get; } = new GlobalSettings();

        /// <summary>
        /// Mutes the region named hiddenPlayer while another media element with sound plays.
        /// </summary>
        public bool HiddenContentMuting { get; set; }
    }
}
