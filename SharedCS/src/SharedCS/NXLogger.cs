/*
 * Appends timestamped, levelled lines to one shared log file that more than one process writes to.
 * A static lock keeps threads in the same process from writing at the same time. A one-byte file
 * lock at a fixed offset does the same across processes. Any failure to write is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using SharedCS.Scanner.Model;

namespace SharedCS
{
    /// <summary>
    /// The log file that the dashboard and the service both append to, in StorageFactory.DataFolder
    /// beside the database. A line that can't be written is dropped rather than failing the caller.
    /// </summary>
    public static class NXLogger
    {
        private static readonly object _lock = new object();
        private static readonly int _processId = Process.GetCurrentProcess().Id;
        /// <summary>
        /// This offset is far past any real file length, so the lock byte never overlaps logged
        /// text. Readers can still read the content while a writer holds the lock.
        /// </summary>
        private const long LockOffset = long.MaxValue - 1;

        public static string LogFilePath => Path.Combine(StorageFactory.DataFolder, "Log.txt");

        public static void LogInfo(string message) => Write("INFO", message);
        public static void LogDebug(string message) => Write("DEBUG", message);
        public static void LogTrace(string message) => Write("TRACE", message);
        public static void LogError(string message) => Write("ERROR", message);
        public static void LogFatal(string message) => Write("FATAL", message);

        private static void Write(string level, string message)
        {
            // A line looks like "2024-01-31 14:05:09.123 [4321] INFO started", followed by a
            // newline; the process id tells apart lines from different programs.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}{4}", DateTime.Now,
                _processId, level, message, Environment.NewLine);
            lock (_lock)
            {
                try
                {
                    // The folder is created first, so the very first write also works on a new
                    // machine.
                    Directory.CreateDirectory(StorageFactory.DataFolder);
                    using (var stream = new FileStream(LogFilePath, FileMode.OpenOrCreate, FileAccess.Write,
                        FileShare.ReadWrite | FileShare.Delete))
                    {
                        // The other program appends too: the writers take turns by locking a
                        // byte past any content.
                        bool locked = false;
                        // TryLock is tried up to 201 times with 200 sleeps of 5 ms, about one
                        // second in all. If it still fails, the line is written anyway without the
                        // lock.
                        for (int attempt = 0; !(locked = TryLock(stream)) && attempt < 200; attempt++)
                        {
                            Thread.Sleep(5);
                        }
                        byte[] bytes = Encoding.UTF8.GetBytes(line);
                        // The seek to the end comes after the lock is taken, so a line that
                        // another process appended while this one waited is not overwritten.
                        stream.Seek(0, SeekOrigin.End);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Flush();
                        // Only a lock this stream actually holds is released; calling Unlock
                        // without the lock would throw.
                        if (locked)
                        {
                            stream.Unlock(LockOffset, 1);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static bool TryLock(FileStream stream)
        {
            try
            {
                stream.Lock(LockOffset, 1);
                return true;
            }
            catch (IOException)
            {
                // Only IOException means the lock is held by someone else; other exceptions reach
                // Write's catch and drop the line.
                return false;
            }
        }
    }
}
