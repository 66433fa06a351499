/*
 * Tests the local media playlist over a temporary folder. Each test starts with three files whose
 * names, sizes and write times sort into different orders, and Dispose deletes the folder
 * afterwards. Playlist wraps a folder and a parameter JSON string in medium settings and asks
 * ScheduleCreator for the playlist. PlayAll then advances through the playlist one item at a time
 * until it signals finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvalor.Client.Configuration.Enums;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Settings;
using Lorvalor.Client.Modules.ClientInterface.Content;
using Lorvalor.Client.Modules.ClientInterface.Schedule;
using Xunit;

namespace Lorvalor.Client.Modules.ClientInterface.Tests
{
    public class LocalMediaPlaylistTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test instance, so the tests do not see each other's files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "localmedia-" + Guid.NewGuid().ToString("N"));

        public LocalMediaPlaylistTests()
        {
            Directory.CreateDirectory(_folder);
            // sizes 3, 1, 2; changed in the order c, a, b
            AddFile("b.jpg", 3, new DateTime(2026, 1, 3));
            AddFile("a.png", 1, new DateTime(2026, 1, 2));
            AddFile("c.mp4", 2, new DateTime(2026, 1, 1));
        }

        public void Dispose()
        {
            // A recursive delete also removes the subfolder and files that some tests add.
            Directory.Delete(_folder, true);
        }

        private void AddFile(string name, int size, DateTime changed)
        {
            var path = Path.Combine(_folder, name);
            // Creates any subfolder named in the file name, such as sub for d.jpg.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The files hold zero bytes of the given count; only their size and write time matter
            // for sorting.
            File.WriteAllBytes(path, new byte[size]);
            File.SetLastWriteTime(path, changed);
        }

        private ISchedule<MediumSettings> Playlist(string parameters, Logger logger = null)
        {
            var medium = new MediumSettings("local", "Local media", null, _folder, new MediumParameters(parameters),
                "application/x-lorvalor-local-1", Stretch.Uniform, 0, null, null, 1);
            var content = new SimpleContent<MediumSettings>(new SimpleContentSettings<MediumSettings>(medium, null, null, 0, 1, "", null));
            // Passing in a Logger lets a test read the errors the playlist logs.
            return ScheduleCreator.Instance.GetLocalMediaPlatylist(content, logger ?? new Logger());
        }

        private static List<MediumSettings> PlayAll(ISchedule<MediumSettings> playlist)
        {
            var finished = false;
            playlist.playlistFinishedObs().Subscribe(_ => finished = true);
            var played = new List<MediumSettings>();
            // The loop stops on the finished signal or when no item is current; the assert below
            // requires the finished signal.
            while (!finished && playlist.CurrentContent != null)
            {
                played.Add(((SimpleContentSettings<MediumSettings>)playlist.CurrentContent).Item);
                // Reporting the current item as finished moves the playlist to its next item.
                playlist.ItemPlayFinished(playlist.CurrentContent);
            }
            Assert.True(finished);
            return played;
        }

        private static string Names(IEnumerable<MediumSettings> media) => string.Join(" ", media.Select(m => m.Name));

        [Fact]
        public void PlaysTheFolderInAlphabeticalOrderThenSignalsFinished()
        {
            var played = PlayAll(Playlist(""));

            Assert.Equal("a.png b.jpg c.mp4", Names(played));
            // The MIME type follows each file's extension.
            Assert.Equal(new[] { "image/png", "image/jpeg", "video/mp4" }, played.Select(m => m.MimeType));
            // The UriPath of each medium points at its file in the folder.
            Assert.Equal(Path.Combine(_folder, "a.png"), played[0].UriPath.LocalPath);
        }

        /// <summary>
        /// By ascending size, a, c, b is 1, 2, 3 bytes. By last change, the oldest, c, comes first.
        /// Limit keeps the first two of the alphabetical order, and the Image kind drops the mp4.
        /// </summary>
        [Theory]
        [InlineData("{\"SortDirection\":\"Desc\"}", "c.mp4 b.jpg a.png")]
        [InlineData("{\"SortStrategy\":\"Size\"}", "a.png c.mp4 b.jpg")]
        [InlineData("{\"SortStrategy\":\"LastChange\"}", "c.mp4 a.png b.jpg")]
        [InlineData("{\"Limit\":2}", "a.png b.jpg")]
        [InlineData("{\"Extensions\":[{\"Kind\":\"Image\"}]}", "a.png b.jpg")]
        public void ParametersSortAndSelectTheFiles(string parameters, string expected)
        {
            Assert.Equal(expected, Names(PlayAll(Playlist(parameters))));
        }

        [Fact]
        public void RecursiveDepthReachesSubfolders()
        {
            AddFile(Path.Combine("sub", "d.jpg"), 1, DateTime.Now);

            // Depth 0 stays in the folder itself. Depth 1 also reads one level of subfolders,
            // which adds d.jpg.
            Assert.Equal("a.png b.jpg c.mp4", Names(PlayAll(Playlist("{\"RecursiveDepth\":0}"))));
            Assert.Equal("a.png b.jpg c.mp4 d.jpg", Names(PlayAll(Playlist("{\"RecursiveDepth\":1}"))));
        }

        [Fact]
        public void IgnoresOfficeLockFiles()
        {
            // A name starting with ~$ is skipped even though its extension matches.
            AddFile("~$a.jpg", 1, DateTime.Now);

            Assert.Equal("a.png b.jpg c.mp4", Names(PlayAll(Playlist(""))));
        }

        [Fact]
        public void DurationOfAKindGivesADefinedLength()
        {
            // Images get a defined five-second length; the video kind, with no Duration, plays
            // with a Count end type.
            var played = PlayAll(Playlist("{\"Extensions\":[{\"Kind\":\"Image\",\"Duration\":5},{\"Kind\":\"Video\"}]}"));

            Assert.Equal(PlayLength.ContentEndedType.LengthDefined, played[0].Length.EndType);
            Assert.Equal(TimeSpan.FromSeconds(5), played[0].Length.Length);
            Assert.Equal(PlayLength.ContentEndedType.Count, played[2].Length.EndType);
        }

        [Fact]
        public void ParametersThatDoNotReadAreLoggedAndDefaultsPlay()
        {
            var logger = new Logger();

            // Unreadable JSON logs exactly one error, and the folder still plays with default
            // parameters.
            Assert.Equal("a.png b.jpg c.mp4", Names(PlayAll(Playlist("{not json", logger))));
            Assert.Single(logger.Errors);
        }

        [Fact]
        public void ResetFindsFilesAddedSinceTheLastScan()
        {
            var playlist = Playlist("");
            PlayAll(playlist);
            AddFile("0.gif", 1, DateTime.Now);

            // Reset rescans the folder, so 0.gif, which sorts first, joins the next round.
            playlist.Reset();

            Assert.Equal("0.gif a.png b.jpg c.mp4", Names(PlayAll(playlist)));
        }
    }
}
