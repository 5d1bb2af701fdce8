using System;
using System.IO;

namespace Mars.Common.Core.Environment
{
    public static class AppFolders
    {
        /// <summary>
        /// The folder of the program's own files: log, profiles, error reports.
        /// </summary>
        public static string Data
        {
            get { return Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), AppInfo.ProductName)).FullName; }
        }
    }
}
