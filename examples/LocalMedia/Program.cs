/*
 * The host's part in playing a folder of local media: builds the settings of a local-media
 * medium for a folder, has ScheduleCreator make its playlist, and prints the items in play order
 * until the playlist says it has finished.
 * Usage: LocalMediaExample.exe FOLDER [Alphabetical|LastChange|Size|Random]
 */
using System;
using System.IO;
using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Configuration.Enums;
using Lorvalor.Client.Configuration.Enums.LocalMedia;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Settings;
using Lorvalor.Client.Modules.ClientInterface;
using Lorvalor.Client.Modules.ClientInterface.Content;

namespace LocalMediaExample
{
    class ConsoleLogger : INiceLogger
    {
        public void Error(object sender, Exception ex)
        {
            // Prints the sender's type name and the message; sender must not be null, since
            // GetType is called on it.
            Console.Error.WriteLine($"{sender.GetType().Name}: {ex.Message}");
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            // && binds tighter than ||, so usage is shown for no argument at all, or for a second
            // argument that is not a LocalMediaSortStrategy name, matched without case. Arguments
            // after the second are ignored.
            if (args.Length < 1 || args.Length > 1 && !Enum.TryParse(args[1], true, out LocalMediaSortStrategy _))
            {
                Console.Error.WriteLine("Usage: LocalMediaExample.exe FOLDER [Alphabetical|LastChange|Size|Random]");
                return 2;
            }

            // "size" gives {"SortStrategy":"size"}, which LocalMediaPlaylistSettings parses
            // without case; with no second argument the text is empty, and
            // MediumParameters.EmitContract reads empty text as the contract's defaults.
            var parameters = args.Length > 1 ? $"{{\"SortStrategy\":\"{args[1]}\"}}" : "";
            // The folder goes in as the uri argument, and MediumSettings passes it to new Uri,
            // which needs an absolute path; GetFullPath turns a relative folder such as "media"
            // into one.
            var medium = new MediumSettings("local", "Local media", null, Path.GetFullPath(args[0]), new MediumParameters(parameters),
                "application/x-lorvalor-local-1", Stretch.Uniform, 0, null, null, 1);
            // No tags, media plan or static content, transparency 0, volume 1 and an empty mime
            // type.
            var content = new SimpleContent<MediumSettings>(new SimpleContentSettings<MediumSettings>(medium, null, null, 0, 1, "", null));

            var playlist = ScheduleCreator.Instance.GetLocalMediaPlatylist(content, new ConsoleLogger());
            var finished = false;
            // The playlist's end arrives through this notification, and the flag lets the loop
            // below see it.
            playlist.playlistFinishedObs().Subscribe(_ => finished = true);

            while (!finished && playlist.CurrentContent != null)
            {
                // The cast requires every current item to be a SimpleContentSettings of
                // MediumSettings; any other kind throws InvalidCastException.
                var item = ((SimpleContentSettings<MediumSettings>)playlist.CurrentContent).Item;
                // A LengthDefined item of ten seconds prints "LengthDefined 00:00:10"; an item
                // with no Length prints only its end type, such as "WHEN_READY".
                var length = item.Length.Length == null ? item.Length.EndType.ToString() : $"{item.Length.EndType} {item.Length.Length}";
                Console.WriteLine($"{item.Name}\t{item.MimeType}\t{length}");
                // The loop itself never moves on; reporting the current item as finished is what
                // hands the playlist the next step.
                playlist.ItemPlayFinished(playlist.CurrentContent);
            }
            Console.WriteLine("Playlist finished.");
            return 0;
        }
    }
}
