using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Lorvalor.Client.Common.Utils
{
    /// <summary>
    /// Writes a minidump of this process into the temp folder, for a later look at a failure.
    /// </summary>
    public static class DumpCreator
    {
        private const int MINI_DUMP_NORMAL = 0;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, IntPtr hFile, int dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Returns the dump's path, or null when no dump could be written; never throws.
        /// </summary>
        public static string TryCreate()
        {
            try
            {
                var process = Process.GetCurrentProcess();
                var path = Path.Combine(Path.GetTempPath(), $"{process.ProcessName}_{DateTime.Now:yyyyMMdd_HHmmss}.dmp");
                using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    if (MiniDumpWriteDump(process.Handle, process.Id, file.SafeFileHandle.DangerousGetHandle(),
                        MINI_DUMP_NORMAL, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
                        return path;
                }
                File.Delete(path);
            }
            catch (Exception)
            {
                // a dump is only an aid; failing to write one must not break the caller
            }
            return null;
        }
    }
}
