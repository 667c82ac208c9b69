/*
 * Appends error entries to error.log under GlobalSettings.INFO_FOLDER and creates that folder when
 * it is missing. The lock keeps concurrent callers in this process from interleaving their
 * entries.
 */
using System;
using System.IO;

namespace HomeMedia_Main.logging
{
    public static class ErrorLogger
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends the time, the message and the exception to 'info\error.log'; never throws
        /// </summary>
        public static void Log(string message, Exception e)
        {
            try
            {
                lock (logLock)
                {
                    if (!Directory.Exists(GlobalSettings.INFO_FOLDER))
                    {
                        Directory.CreateDirectory(GlobalSettings.INFO_FOLDER);
                    }

                    // Each entry is the timestamp, a semicolon and the message, then the exception
                    // text on its own line, then a blank line before the next entry.
                    File.AppendAllText(GlobalSettings.INFO_FOLDER + "\\error.log",
                        string.Format("{0:yyyy-MM-dd HH:mm:ss}; {1}{2}{3}{2}{2}", DateTime.Now, message, Environment.NewLine, e));
                }
            }
            catch
            {
            }
        }
    }
}
