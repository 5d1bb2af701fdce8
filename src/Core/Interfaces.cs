/*
 * Contracts shared by the core. IService marks services and requires no members. IFileTarget maps
 * a source file to where its result goes. The capture destination types carry no members, so only
 * their type tells them apart.
 */
using System;
using Mars.Common.Tools;

namespace Mars.quariVia.Core
{
    public interface IService
    {
    }

    /// <summary>
    /// Where the result of a source file is written.
    /// </summary>
    public interface IFileTarget
    {
        string GetFileName(string sourceFile);
    }

    public interface IFileSystemService : IService
    {
        event EventHandler<EventArgs<string>> OnFileDelete;

        void DeleteFile(string path);

        void DeleteFileToRecycleBin(string path);
    }
}

namespace Mars.quariVia.Core.UI
{
    public interface IUICommandsHandler
    {
    }

    public interface ICaptureCommandsHandler
    {
    }
}

namespace Mars.quariVia.Core.CaptureDestinations
{
    public interface ICaptureDestination
    {
    }

    public class FileCaptureDestination : ICaptureDestination
    {
    }

    public class TwainCaptureDestination : ICaptureDestination
    {
    }

    public class ClipboardCaptureDestination : ICaptureDestination
    {
    }
}

namespace Mars.quariVia.Core.Processing
{
    using System.IO;

    public class DirectoryFileTarget : IFileTarget
    {
        private readonly string directory;

        public DirectoryFileTarget(string directory)
        {
            this.directory = directory;
        }

        public string GetFileName(string sourceFile)
        {
            // Keeps the source's name and swaps its folder: "a.jpg" from any folder, with
            // directory "out", gives "out\a.jpg".
            return Path.Combine(directory, Path.GetFileName(sourceFile));
        }
    }

    /// <summary>
    /// The one file that the TWAIN client named when it started the program (/twain FILE).
    /// </summary>
    public class TwainFileTarget : IFileTarget
    {
        /// <summary>
        /// Static, so every instance shares one value; it is null until set.
        /// </summary>
        public static string FileName { get; set; }

        /// <summary>
        /// Ignores the source, so every source file maps to the same name.
        /// </summary>
        public string GetFileName(string sourceFile)
        {
            return FileName;
        }
    }
}
