/*
 * A fixed table from file extension to media kind and mime type, and three lookups into it. A
 * local-media playlist can use it to decide whether a file is played and as what. Extensions are
 * matched with their leading dot and without regard to case. The table is built once, when the
 * class is first used, and is only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvalor.Client.Configuration.Types.Media;

namespace Lorvalor.Client.Configuration.Utils
{
    /// <summary>
    /// Media file extensions, with their dot, and their media kinds and mime types.
    /// </summary>
    public static class MimeTypeConvertor
    {
        /// <summary>
        /// The OrdinalIgnoreCase comparer makes ".JPG" and ".jpg" the same key, but "jpg" with no
        /// dot is not found. Several extensions share a mime type: ".jpg" and ".jpeg" both give
        /// "image/jpeg".
        /// </summary>
        private static readonly Dictionary<string, Tuple<MediaKind, string>> EXTENSIONS =
            new Dictionary<string, Tuple<MediaKind, string>>(StringComparer.OrdinalIgnoreCase)
            {
                { ".jpg", Tuple.Create(MediaKind.Image, "image/jpeg") },
                { ".jpeg", Tuple.Create(MediaKind.Image, "image/jpeg") },
                { ".png", Tuple.Create(MediaKind.Image, "image/png") },
                { ".gif", Tuple.Create(MediaKind.Image, "image/gif") },
                { ".bmp", Tuple.Create(MediaKind.Image, "image/bmp") },
                { ".tif", Tuple.Create(MediaKind.Image, "image/tiff") },
                { ".tiff", Tuple.Create(MediaKind.Image, "image/tiff") },
                { ".mp4", Tuple.Create(MediaKind.Video, "video/mp4") },
                { ".avi", Tuple.Create(MediaKind.Video, "video/x-msvideo") },
                { ".wmv", Tuple.Create(MediaKind.Video, "video/x-ms-wmv") },
                { ".mov", Tuple.Create(MediaKind.Video, "video/quicktime") },
                { ".mkv", Tuple.Create(MediaKind.Video, "video/x-matroska") },
                { ".mpg", Tuple.Create(MediaKind.Video, "video/mpeg") },
                { ".mpeg", Tuple.Create(MediaKind.Video, "video/mpeg") },
                { ".webm", Tuple.Create(MediaKind.Video, "video/webm") },
                { ".mp3", Tuple.Create(MediaKind.Audio, "audio/mpeg") },
                { ".wav", Tuple.Create(MediaKind.Audio, "audio/wav") },
                { ".wma", Tuple.Create(MediaKind.Audio, "audio/x-ms-wma") },
                { ".ogg", Tuple.Create(MediaKind.Audio, "audio/ogg") },
                { ".m4a", Tuple.Create(MediaKind.Audio, "audio/mp4") }
            };

        public static IEnumerable<Tuple<string, MediaKind>> GetExtensionMediaKind()
        {
            // Yields each extension with its kind only, dropping the mime type, in the
            // dictionary's own enumeration order.
            return EXTENSIONS.Select(kvp => Tuple.Create(kvp.Key, kvp.Value.Item1));
        }

        public static MediaKind MediaKindFromExtension(string extension)
        {
            // The indexer throws KeyNotFoundException for an unlisted extension such as ".txt",
            // and ArgumentNullException for null. Path.GetExtension("clip.MP4") gives ".MP4",
            // which maps to Video.
            return EXTENSIONS[extension].Item1;
        }

        public static string MimeTypeFromExtension(string extension)
        {
            // Same lookup rules as MediaKindFromExtension; ".m4a", for example, gives "audio/mp4".
            return EXTENSIONS[extension].Item2;
        }
    }
}
