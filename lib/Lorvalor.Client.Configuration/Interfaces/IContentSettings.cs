using System.Collections.Generic;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Content;

namespace Lorvalor.Client.Configuration.Interfaces
{
    /// <summary>
    /// One piece of content that a display module plays: a medium, a module.
    /// </summary>
    public interface IContentSettings
    {
        string Id { get; }

        string Name { get; }

        PlayLength Length { get; }
    }

    /// <summary>
    /// Settings of a content structure: a simple content, a template or a playlist.
    /// </summary>
    public interface IContentStructureSettings<T> where T : IContentSettings
    {
        string Id { get; }

        List<MediaPlan> MediaPlan { get; }

        StaticContentSettings<T> StaticContent { get; }

        /// <summary>
        /// Every content item that the structure plays.
        /// </summary>
        List<T> UsedContent { get; }
    }
}
