// Stand-in for the Windows shell library (not served, and it needs the Windows shell): a shell
// item here is a plain file-system path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace GongSolutions.Shell
{
    public enum ShellIconType { ExtraLargeIcon }

    [Flags]
    public enum ShellIconFlags { OverlayIndex = 1 }

    public class ShellItem : IEnumerable<ShellItem>
    {
        private static readonly Dictionary<string, int> imageIndices = new Dictionary<string, int>();

        /// <summary>
        /// Takes a path, a file:// URI or a special folder such as shell:///Personal.
        /// </summary>
        public ShellItem(string path)
        {
            if (path.StartsWith("shell:///"))
            {
                path = Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), path.Substring(9)));
            }
            else if (path.StartsWith("file:"))
            {
                path = new Uri(path).LocalPath;
            }

            FileSystemPath = Path.GetFullPath(path);
        }

        public string FileSystemPath { get; }

        public string ParsingName { get { return FileSystemPath; } }

        public bool IsFileSystem { get { return true; } }

        public bool IsFolder { get { return Directory.Exists(FileSystemPath); } }

        public string DisplayName { get { return Path.GetFileName(FileSystemPath.TrimEnd(Path.DirectorySeparatorChar)) is var name && name.Length > 0 ? name : FileSystemPath; } }

        public ShellItem Parent
        {
            get
            {
                var parent = Path.GetDirectoryName(FileSystemPath);
                return parent == null ? null : new ShellItem(parent);
            }
        }

        public Icon ShellIcon { get { return Icon.ExtractAssociatedIcon(FileSystemPath); } }

        /// <summary>
        /// One index per kind of item: folders share one, files one per extension.
        /// </summary>
        public int GetSystemImageListIndex(ShellIconType type, ShellIconFlags flags)
        {
            var kind = IsFolder ? "/" : Path.GetExtension(FileSystemPath).ToLowerInvariant();
            lock (imageIndices)
            {
                if (!imageIndices.TryGetValue(kind, out var index))
                {
                    imageIndices[kind] = index = imageIndices.Count;
                }
                return index;
            }
        }

        /// <summary>
        /// The children, hidden ones left out as the shell does.
        /// </summary>
        public IEnumerator<ShellItem> GetEnumerator()
        {
            return new DirectoryInfo(FileSystemPath).EnumerateFileSystemInfos()
                .Where(info => (info.Attributes & FileAttributes.Hidden) == 0)
                .Select(info => new ShellItem(info.FullName)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return new Uri(new Uri("file:///"), FileSystemPath).AbsoluteUri;
        }
    }
}
