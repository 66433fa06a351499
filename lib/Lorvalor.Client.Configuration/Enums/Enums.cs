/*
 * Enums for how a medium fills its area and how a local-media playlist orders its files, and in
 * which direction.
 */
namespace Lorvalor.Client.Configuration.Enums
{
    /// <summary>
    /// How a medium fills its area.
    /// </summary>
    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }
}

namespace Lorvalor.Client.Configuration.Enums.LocalMedia
{
    public enum LocalMediaSortStrategy
    {
        Alphabetical,
        LastChange,
        Size,
        Random
    }

    public enum SortDirection
    {
        Asc,
        Desc
    }
}
