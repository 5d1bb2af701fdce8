/*
 * Appends timestamped warning lines to a log file in the program's data folder, under a type-wide
 * lock so calls from several threads don't interleave.
 */
using System;
using System.IO;
using Mars.Common.Core.Environment;

namespace Mars.Common.Logging
{
    public static class Log
    {
        public static string FileName
        {
            get { return Path.Combine(AppFolders.Data, AppInfo.ProductName + ".log"); }
        }

        public static void WarnFormat(string format, params object[] args)
        {
            lock (typeof(Log))
            {
                File.AppendAllText(FileName, DateTime.Now.ToString("s") + " WARN " + string.Format(format, args) + System.Environment.NewLine);
            }
        }
    }
}
