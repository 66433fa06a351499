/*
 * Plays the media files found in a configured directory as an ordered playlist. The constructor
 * works out which file extensions belong to playable media kinds and starts a
 * LocalMediaListProvider scan. The file list is then taken from the provider lazily, on first
 * access under _listCacheLock, and cached until Reset. A position index walks that list:
 * GetContentAhead turns the file at the index plus an offset into MediumSettings, and
 * ItemPlayFinished advances the index, signalling the playlist-finished observable instead once
 * the last item is reached. Code that needs both locks takes _listCacheLock first and
 * _currentIndexLock inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Windows.Media;
using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Common.Types.Modern;
using Lorvalor.Client.Configuration.Enums.LocalMedia;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Configuration.Types.Settings;
using Lorvalor.Client.Configuration.Utils;
using Lorvalor.Client.Modules.ClientInterface.DataProviders;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;
using System.IO;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public class LocalMediaPlaylist : ScheduleBase<MediumSettings>, ISchedule<MediumSettings>, IContentStructure<MediumSettings>
    {
        #region Fields

        private readonly object _currentIndexLock = new object();
        private readonly object _listCacheLock = new object();
        /// <summary>
        /// Raises a Unit each time ItemPlayFinished is called while the index is on the last item;
        /// as a plain Subject it replays nothing to later subscribers.
        /// </summary>
        private readonly Subject<Unit> _playlistFinishedSubj = new Subject<Unit>();

        /// <summary>
        /// always read/write under _currentIndexLock!!!
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Extensions of every media kind the settings mark playable, fixed at construction and
        /// passed to each rescan.
        /// </summary>
        private readonly string[] _defRequestedExtensions;
        /// <summary>
        /// Null until the first ListCacheAcquired after construction or Reset fills it from the
        /// provider.
        /// </summary>
        private FilePath[] _listCache;
        private LocalMediaListProvider _listProvider;
        private readonly INiceLogger _logger;

        private readonly LocalMediaPlaylistSettings<MediumSettings> _settings;

        #endregion Fields

        #region Ctors

        public LocalMediaPlaylist(LocalMediaPlaylistSettings<MediumSettings> settings, INiceLogger logger)
            : base(settings)
        {
            _settings = settings;
            _logger = logger;

            var playableMediaKinds = _settings.Extensions.GetPlayableMediaKinds();
            // GetExtensionMediaKind yields (extension, media kind) pairs; an extension is kept
            // only when its kind is a key in playableMediaKinds.
            _defRequestedExtensions =
                MimeTypeConvertor.GetExtensionMediaKind()
                .Where(kvp => playableMediaKinds.ContainsKey(kvp.Item2))
                .Select(kvp => kvp.Item1).ToArray();

            ScanForMedia();
        }

        #endregion Ctors

        #region IContentStructure<MediumSettings> Members

        public IContentStructureSettings<MediumSettings> GetContentAhead(int itemsAhead)
        {
            // Offsets only go forward from the current index; a negative offset is refused before
            // the list is touched.
            if (itemsAhead < 0)
            {
                /* If we don't do this check the code becomes buggier because 
                 * we don't return the proportional item
                 */
                throw new ArgumentException();
            }

            return
                ListCacheAcquired(
                    () =>
                        {
                            lock (_currentIndexLock)
                            {
                                // Past the end gives null rather than wrapping: with 3 files and
                                // index 1, offset 1 yields file 2 and offset 2 yields null; an
                                // empty list always yields null.
                                if (_listCache.Length <= _currentIndex + itemsAhead)
                                {
                                    return null;
                                }
                                return ContentStructureSettingsFromFilename(_currentIndex + itemsAhead);
                            }
                        });
        }

        public void ItemPlayFinished(IContentStructureSettings<MediumSettings> content)
        {
            ListCacheAcquired(
                () =>
                    {
                        lock (_currentIndexLock)
                        {
                            // On the last item, or on an empty list where 0 >= -1, the index stays
                            // put and the finished signal fires, so CurrentContent keeps returning
                            // the last file until Reset. With 3 files, calls from index 0 move it
                            // to 1 and then 2, and the next call signals.
                            if (_currentIndex >= _listCache.Length - 1)
                            {
                                _playlistFinishedSubj.OnNext(new Unit());
                                return;
                            }
                            _currentIndex++;
                        }
                    });
        }

        #endregion IContentStructure<MediumSettings> Members

        #region ISchedule Properties

        public IContentStructureSettings<MediumSettings> CurrentContent
        {
            get
            {
                return GetContentAhead(0);
            }
        }

        public IContentStructureSettings<MediumSettings> NextContent
        {
            get
            {
                return GetContentAhead(1);
            }
        }

        public bool Durable
        {
            get
            {
                return false;
            }
        }

        public int Cut
        {
            get
            {
                return _settings.Cut;
            }
        }

        public List<MediumSettings> UsedContent
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string MimeType
        {
            get { throw new NotImplementedException(); }
        }

        public Uri MediumUri
        {
            get { throw new NotImplementedException(); }
        }

        #endregion ISchedule Properties

        #region ISchedule Methods

        /// <summary>
        /// Returns the subject itself typed as IObservable; a subscriber sees the end signals
        /// raised after it subscribed.
        /// </summary>
        public IObservable<Unit> playlistFinishedObs()
        {
            return _playlistFinishedSubj;
        }

        /// <summary>
        /// Resets the current media playlist to its beginning by scanning
        /// in the settings-given directory for available media
        /// </summary>
        public void Reset()
        {
            // Clearing the cache under its lock makes the next ListCacheAcquired load the list
            // from the new provider created below.
            lock (_listCacheLock)
            {
                /* List is rebuilt on next ListCacheAcquired */
                _listCache = null;
            }

            ScanForMedia();

            lock (_currentIndexLock)
            {
                _currentIndex = 0;
            }
        }

        public string SavePlaylistState()
        {
            throw new NotImplementedException();
        }

        public void LoadPlaylistState(string playlistState)
        {
            throw new NotImplementedException();
        }

        public void JumpInTime(TimeSpan time)
        {
            throw new NotImplementedException();
        }

        #endregion ISchedule Methods

        #region Methods

        private void ListCacheAcquired(Action func)
        {
            ListCacheAcquired(
                () =>
                    {
                        func.Invoke();
                        return true;
                    });
        }

        private T ListCacheAcquired<T>(Func<T> func)
        {
            lock (_listCacheLock)
            {
                // The list is taken from the provider's GetListWait and kept until Reset clears
                // it.
                if (_listCache == null)
                {
                    if (_listProvider == null)
                    {
                        // _listProvider is assigned by ScanForMedia, which the constructor and
                        // Reset both call, and nothing here sets it back to null.
                        throw new InvalidOperationException(
                            "The playlist has not been reset. Call reset first!");
                    }
                    _listCache = _listProvider.GetListWait();
                }
                // The callback runs while _listCacheLock is held, so a Reset cannot clear the list
                // in the middle of it.
                return func.Invoke();
            }
        }

        private void ScanForMedia()
        {
            // Each call replaces the provider with a fresh one built from the current settings,
            // and the old one is no longer referenced here.
            _listProvider = new LocalMediaListProvider(
                _settings.Path,
                _settings.Limit,
                _settings.SortStrategy,
                _settings.SortDirection,
                _settings.RecursiveDepth,
                _defRequestedExtensions,
                new[] { @"~$*.*" /* in theory this is never the case, but sometimes on spec directories, this is the case */ },
                _logger
                );
            _listProvider.RunScanner();
        }

        private IContentStructureSettings<MediumSettings> ContentStructureSettingsFromFilename(int index)
        {
            FilePath filepath;

            /* we need the item in the list */
            lock (_listCacheLock)
            {
                // Callers already hold _listCacheLock through ListCacheAcquired; a C# lock is
                // re-entrant on the same thread, so taking it again here does not block.
                filepath = _listCache[index];
            }

            // The id joins the playlist id and the position, so Id "A" with index 2 gives "A_2";
            // the same file at another index gets another id.
            var id = String.Format("{0}_{1}",
                _settings.Id,
                index);

            return ContentStructureSettingsFromFilename(filepath, id);
        }

        private IContentStructureSettings<MediumSettings> ContentStructureSettingsFromFilename(FilePath filepath, string id)
        {
            var fullFilePath = filepath;
            var extension = Path.GetExtension(filepath);
            var uri = filepath;
            var name = Path.GetFileName(filepath);
            // Media kind and MIME type both come from the extension alone, and the kind selects
            // the per-kind volume and duration from the settings.
            var mediaKind = MimeTypeConvertor.MediaKindFromExtension(extension);
            var stretch = _settings.Stretch;
            var mimeType = MimeTypeConvertor.MimeTypeFromExtension(extension);
            var volume = _settings.Extensions.Get(mediaKind).Volume;
            var duration = _settings.Extensions.Get(mediaKind).Duration;

            /*
             * currently only works with static duration.
             * 
             * We need to read out video files in order to make ContentEndedType.MediaEnded work.
             * */
            var playLength = new PlayLength(
                PlayLength.ContentEndedType.Count,
                null,
                null,
                null);

            // A positive per-kind duration replaces the Count length with a fixed one, so 10 gives
            // a 10-second LengthDefined; zero or a negative value keeps ContentEndedType.Count
            // with no length.
            if (duration > 0)
            {
                /* We force loading duration for video files... */
                playLength = new PlayLength(
                    PlayLength.ContentEndedType.LengthDefined,
                    TimeSpan.FromSeconds(duration),
                    null,
                    null);
            }

            // The full path serves both as the file path and as the URI argument, and the name is
            // the file name with its extension.
            return
                new SimpleContentSettings<MediumSettings>(
                    new MediumSettings(
                        id,
                        name,
                        fullFilePath,
                        uri,
                        null,
                        mimeType,
                        stretch,
                        0,
                        playLength,
                        null,
                        volume),
                    null,
                    null,
                    0, 1, "",
                    null
                    );
        }

        #endregion Methods
    }
}
