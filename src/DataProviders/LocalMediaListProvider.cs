/*
 * Collects up to a fixed number of media file paths from a local folder tree while a background
 * LocalDriveScanner runs, keeping them ordered as they arrive. RunScanner picks the container from
 * the strategy: a SelfSortingList keyed by file name, last write time or size, or a
 * SelfShufflingList for random order, and the scanner's callback inserts each found file into it.
 * GetListWait then blocks until that scan ends and returns a snapshot.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Common.Types.Modern;
using Lorvalor.Client.Configuration.Enums.LocalMedia;

namespace Lorvalor.Client.Modules.ClientInterface.DataProviders
{
    class LocalMediaListProvider
    {
        /// <summary>
        /// Lets GetListWait read either container without knowing its key type.
        /// </summary>
        private interface ISpecialList<out T>
        {
            T[] ToArray();
        }

        private class SelfShufflingList<T> : ISpecialList<T>
        {
            private readonly object _listLock = new object(); // lock object for thread safety: array + index
            private readonly T[] _list;
            private volatile int _insertCount;

            private readonly Random _randomGenerator = new Random(DateTime.Now.Millisecond);

            public SelfShufflingList(int capacity)
            {
                lock (_listLock)
                    _list = new T[capacity];
            }

            public void Insert(T value)
            {
                lock (_listLock)
                {
                    // Shuffles inside-out and samples like a reservoir: the index is drawn from 0
                    // to the number of files seen so far. Example with capacity 2 and two stored
                    // files: a third draws 0, 1 or 2; 2 is past the array, so the file is dropped,
                    // while 0 or 1 overwrites that slot. Each of n files thus ends up kept with
                    // probability capacity/n.
                    var index = _randomGenerator.Next(_insertCount + 1);

                    // With capacity 0 every index is out of range, so nothing is ever stored.
                    if (index >= _list.Length)
                        return;
                    
                    // Drawing the next free slot appends; otherwise the item at the drawn index
                    // moves to the free slot, while there is one, and the new item takes its
                    // place.
                    if (index == _insertCount)
                    {
                        _list[_insertCount] = value;
                        _insertCount++;
                    }
                    else
                    {
                        if (_insertCount < _list.Length)
                            _list[_insertCount] = _list[index];

                        _list[index] = value;

                        // Counts every insert, so it grows past the array length once full;
                        // ToArray clamps it with Math.Min.
                        _insertCount++;
                    }
                }
            }

            public T[] ToArray()
            {
                var len = Math.Min(_list.Length, _insertCount);

                if (len <= 0)
                    return new T[0];

                return _list.Take(len).ToArray();
            }
        }

        private class SelfSortingList<T1, T2> : ISpecialList<T2> where T1:IComparable
        {
            private readonly object _listLock = new object(); // для потокобезопасности 
            private readonly KeyValuePair<T1, T2>[] _list;
            private readonly SortDirection _sortDirection;
            /// <summary>
            /// Index of the last filled slot, -1 when empty; it never exceeds capacity minus one.
            /// </summary>
            private volatile int _lastItemIndex = -1;

            public SelfSortingList(int capacity, SortDirection sortDirection)
            {
                lock (_listLock)
                    _list = new KeyValuePair<T1, T2>[capacity];
                _sortDirection = sortDirection;
            }

            /// <summary>
            /// Insertion sort from the end: each item that belongs after the new key shifts one
            /// slot right, then the key fills the gap, so equal keys keep arrival order. When full,
            /// the item in the last slot is pushed off, or the new key is dropped if it sorts last.
            /// Example, capacity 3 ascending with keys 2, 5, 8: inserting 4 drops 8 and gives 2, 4,
            /// 5; inserting 9 then changes nothing.
            /// </summary>
            public void Insert(T1 key, T2 value)
            {
                lock (_listLock)
                {
                    var newItem = new KeyValuePair<T1, T2>(key, value);

                    for (var j = _lastItemIndex; j >= -1; j--)
                    {
                        if (j != -1)
                        {
                            // Цикл прерывается, когда текущий
                            if (Cmp(_list[j].Key.CompareTo(key), _sortDirection))
                            {
                                // The last slot has nowhere to shift to, so its item is simply
                                // overwritten.
                                if (j != _list.Length - 1)
                                    _list[j + 1] = _list[j]; // Для всех остальных перемещаем значение вправо
                                continue;
                            }
                        }

                        if (j != _list.Length - 1)
                            _list[j + 1] = newItem;

                        // Once full the count stays put, since either an item fell off or the new
                        // one was dropped.
                        if (_lastItemIndex != _list.Length - 1)
                            _lastItemIndex++;

                        return;
                    }

                    if (_lastItemIndex != _list.Length - 1)
                        _list[++_lastItemIndex] = newItem; // Если мы дошли сюда, то текущий элемент - минимальный
                }
            }

            public KeyValuePair<T1, T2>[] ToKvpArray()
            {
                lock (_listLock)
                {
                    // Copies under the lock, so the caller gets a snapshot unaffected by later
                    // inserts.
                    return _list.Take(_lastItemIndex + 1).ToArray();
                }
            }

            public T2[] ToArray()
            {
                return ToKvpArray().Select(s => s.Value).ToArray();
            }

            private static bool Cmp(int compareTo, SortDirection sortDirection)
            {
                if (sortDirection == SortDirection.Asc)
                    return compareTo > 0;
                return compareTo < 0;
            }
        }
        
        private readonly int _capacity;
        private readonly string _path;
        private readonly string[] _requestedFileExtensions;
        private readonly string[] _ignoredFileMasks;
        private readonly INiceLogger _logger;
        private readonly int _scanDepthLimit;

        private readonly SortDirection _sortDirection;
        private readonly LocalMediaSortStrategy _strategy;

        private ISpecialList<FilePath> _list;
        private Task _scannerTask;

        public LocalMediaListProvider()
        {
        }

        public LocalMediaListProvider(string path, int capacity, LocalMediaSortStrategy strategy, SortDirection sortDirection, int scanDepthLimit, string[] requestedFileExtensions, string[] ignoredFileMasks, INiceLogger logger) : this()
        {
            _path = path;
            _capacity = capacity;
            _strategy = strategy;
            _sortDirection = sortDirection;
            _scanDepthLimit = scanDepthLimit;
            _requestedFileExtensions = requestedFileExtensions;
            _ignoredFileMasks = ignoredFileMasks;
            _logger = logger;
        }

        /// <summary>
        /// Waits for a scanning to be finished and then returns a list of found files.
        /// Note: this method can cause a thread to freeze.
        /// </summary>
        /// <returns></returns>
        public FilePath[] GetListWait()
        {
            // Without a prior RunScanner there is no scan to wait for.
            if (_scannerTask == null)
                return null;

            // Wait rethrows a faulted task's exception wrapped in an AggregateException.
            _scannerTask.Wait(); // блокируем текущий поток, потом всё равно прийдётся этот поток перезапускать
            return _list.ToArray();
        }

        public void RunScanner()
        {
            // Calling this again starts a new scan into a new list; an earlier scan keeps
            // inserting into the list its lambda captured, not the current one.
            switch (_strategy)
            {
                case LocalMediaSortStrategy.Alphabetical:
                    _scannerTask = CreateAlphabeticalListAndRunScanner();
                    break;
                case LocalMediaSortStrategy.LastChange:
                    _scannerTask = CreateLastChangeListAndRunScanner();
                    break;
                case LocalMediaSortStrategy.Size:
                    _scannerTask = CreateSizeListAndRunScanner();
                    break;
                case LocalMediaSortStrategy.Random:
                    _scannerTask = CreateRandomListAndRunScanner();
                    break;
                default:
                    throw new ArgumentException("Unknown enum value.");
            }
        }

        private Task CreateAlphabeticalListAndRunScanner()
        {
            var list = new SelfSortingList<string, FilePath>(_capacity, _sortDirection);
            _list = list;

            var probe = new LocalDriveScanner(_requestedFileExtensions, _ignoredFileMasks, _scanDepthLimit,
                info => list.Insert(info.Name, info.FullName), _logger);
            return probe.ScanFolder(_path);
        }

        private Task CreateLastChangeListAndRunScanner()
        {
            var list = new SelfSortingList<DateTime, FilePath>(_capacity, _sortDirection);
            _list = list;

            var probe = new LocalDriveScanner(_requestedFileExtensions, _ignoredFileMasks, _scanDepthLimit,
                info => list.Insert(info.LastWriteTime, info.FullName), _logger);
            return probe.ScanFolder(_path);
        }

        private Task CreateSizeListAndRunScanner()
        {
            var list = new SelfSortingList<long, FilePath>(_capacity, _sortDirection);
            _list = list;

            var probe = new LocalDriveScanner(_requestedFileExtensions, _ignoredFileMasks, _scanDepthLimit,
                info => list.Insert(info.Length, info.FullName), _logger);
            return probe.ScanFolder(_path);
        }

        private Task CreateRandomListAndRunScanner()
        {
            var list = new SelfShufflingList<FilePath>(_capacity);
            _list = list;
            
            var probe = new LocalDriveScanner(_requestedFileExtensions, _ignoredFileMasks, _scanDepthLimit,
                info => list.Insert(info.FullName), _logger);
            return probe.ScanFolder(_path);
        }
    }
}
