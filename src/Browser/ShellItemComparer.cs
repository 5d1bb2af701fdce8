/*
 * Orders shell items with folders before files, then by display name, ignoring case.
 */
using System;
using System.Collections.Generic;
using GongSolutions.Shell;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>
    /// Folders first, then by name, case ignored.
    /// </summary>
    public class ShellItemComparer : IComparer<ShellItem>
    {
        public int Compare(ShellItem x, ShellItem y)
        {
            // The operands are reversed because true sorts after false: x a folder and y a file
            // gives -1, so x comes first.
            var folders = y.IsFolder.CompareTo(x.IsFolder);
            return folders != 0 ? folders : StringComparer.CurrentCultureIgnoreCase.Compare(x.DisplayName, y.DisplayName);
        }
    }
}
