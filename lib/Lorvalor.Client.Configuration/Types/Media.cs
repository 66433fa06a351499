/*
 * The three media kinds that file extensions map to.
 */
namespace Lorvalor.Client.Configuration.Types.Media
{
    public enum MediaKind
    {
        Image,
        Video,
        Audio
    }
}
