/*
 * Walks a folder tree on a thread-pool task and hands every file whose extension is listed and
 * whose name matches no ignore wildcard to the callback, which runs on that scanning thread.
 * Folders and files that throw are logged and skipped, so one unreadable entry doesn't stop the
 * rest of the scan.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Lorvalor.Client.Common.Interfaces;

namespace Lorvalor.Client.Modules.ClientInterface.DataProviders
{
    class LocalDriveScanner
    {
        private readonly Action<FileInfo> _fileFoundCallback;
        private readonly INiceLogger _logger;

        private readonly int _scanDepthLimit;
        private readonly string[] _supportedExtensions;
        private readonly string[] _ignoredPatterns;

        public LocalDriveScanner(string[] supportedExtensions, string[] ignoredPatterns, int scanDepthLimit, Action<FileInfo> fileFoundCallback, INiceLogger logger)
        {
            _supportedExtensions = supportedExtensions;
            _ignoredPatterns = ignoredPatterns;
            _scanDepthLimit = scanDepthLimit;
            _fileFoundCallback = fileFoundCallback;
            _logger = logger;
        }

        public Task ScanFolder(string path)
        {
            return Task.Factory.StartNew(() =>
            {
                ScanFolder(path, 0);
            });
        }

        private void ScanFolder(string path, int level)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    // A missing folder is only written to the console, not to the logger.
                    Console.WriteLine(new DirectoryNotFoundException(path).ToString());
                    return;
                }

                foreach (var filename in Directory.GetFiles(path))
                    CheckUpFile(filename);

                var foldersInThisFolder = Directory.GetDirectories(path);

                // Level 0 is the start folder; a limit of 1 scans it and its direct subfolders
                // only, and 0 or less scans the start folder alone.
                if (level < _scanDepthLimit)
                    foreach (var subPath in foldersInThisFolder)
                        ScanFolder(subPath + "\\", level + 1);
            }
            catch (Exception exc)
            {
                if (_logger != null)
                    _logger.Error(this, exc);
            }
        }

        private void CheckUpFile(string filename)
        {
            try
            {
                string extension = Path.GetExtension(filename);
                string name = Path.GetFileName(filename);

                // Exact, case-sensitive match on Path.GetExtension's result, so entries need the
                // leading dot, as in ".mp4", and the same case.
                if (!_supportedExtensions.Contains(extension))
                    return;

                if (PatternMatches(_ignoredPatterns, name))
                    return;

                _fileFoundCallback.Invoke(new FileInfo(filename));
            }
            catch (Exception exc)
            {
                if (_logger != null)
                    _logger.Error(this, exc);
            }
        }

        private bool PatternMatches(string[] ignoredFileMasks, string name)
        {
            return ignoredFileMasks.Any(wildcard => WildCardMatch(name, wildcard));
        }

        public static string WildCardToRegular(string value)
        {
            // Example: "*.tmp" escapes to "\*\.tmp" and becomes "^.*\.tmp$"; the anchors make the
            // mask match the whole name.
            return "^" + Regex.Escape(value).Replace(@"\?", ".").Replace(@"\*", ".*") + "$";
        }

        public static bool WildCardMatch(string value, string pattern, bool ignoreCase = true)
        {
            // Ignore masks use the default, so they match regardless of case.
            if (ignoreCase)
                return Regex.IsMatch(value, WildCardToRegular(pattern), RegexOptions.IgnoreCase);

            return Regex.IsMatch(value, WildCardToRegular(pattern));
        }
    }
}
