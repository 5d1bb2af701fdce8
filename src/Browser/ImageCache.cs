/*
 * Hands out an ImageList index for each shell item's icon and reports whether the item also needs
 * a real thumbnail. Entries are keyed so that items sharing an icon reuse one image.
 * Non-file-system items and shortcuts are keyed by name or path and use the item's own shell icon.
 * Other entries are keyed by their system image list index and loaded from the jumbo list, with
 * bundled folder and picture images as fallbacks. Reset clears the whole list, and RemoveImage
 * drops one keyed entry.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GongSolutions.Shell;
using Mars.Common.Logging;
using Mars.quariVia.PhotoProcessor.Gui.Browser.Shell;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    public class ImageCache
    {
        private readonly ImageList imageList;
        private static readonly string[] imageExtensions = ImageFormatConverter.SourceExtensions;

        public ImageCache(ImageList imageList)
        {
            this.imageList = imageList;
        }

        public void Reset()
        {
            imageList.Images.Clear();
        }

        /// <summary>
        /// A key that is not present leaves the list untouched. A removed image is disposed after
        /// it leaves the list.
        /// </summary>
        public void RemoveImage(string imagePath)
        {
            var oldImage = imageList.Images[imagePath];
            if (oldImage == null)
            {
                return;
            }

            imageList.Images.RemoveByKey(imagePath);
            oldImage.Dispose();
        }

        /// <summary>
        /// Returns an anonymous object with imageIndex and needThumbnail, read dynamically by the
        /// caller.
        /// </summary>
        public dynamic GetImage(ShellItem shellItem)
        {
            string key;
            if (!shellItem.IsFileSystem)
            {
                key = shellItem.ParsingName;
                return new { imageIndex = IndexOfShellIcon(key, shellItem), needThumbnail = false };
            }

            var path = shellItem.FileSystemPath;
            string extension = GetExtension(path);
            if (extension == ".lnk")
            {
                // Shortcuts skip the system lookup and use their own icon, keyed by path.
                return new { imageIndex = IndexOfShellIcon(path, shellItem), needThumbnail = false };
            }

            var sysIndex = shellItem.GetSystemImageListIndex(ShellIconType.ExtraLargeIcon, ShellIconFlags.OverlayIndex);
            // Files sharing a system icon share one entry. For example, two .jpg files with system
            // index 42 both use key "42", which is added only once.
            key = sysIndex.ToString();
            if (!imageList.Images.ContainsKey(key))
            {
                try
                {
                    var bitmap = SystemImageList.JumboImageList.Icon(sysIndex);
                    imageList.Images.Add(key, bitmap);
                }
                catch (Exception)
                {
                    if (shellItem.IsFolder)
                    {
                        imageList.Images.Add(key, Properties.Resources.Folder);
                    }
                    else if (IsImage(shellItem.FileSystemPath))
                    {
                        imageList.Images.Add(key, Properties.Resources.Picture);
                    }
                    else
                    {
                        Log.WarnFormat("Cann't get system image for: {0}, sysIndex: {1}, IsFolder: {2}", shellItem.DisplayName, sysIndex, shellItem.IsFolder);
                    }
                }
            }

            var imageIndex = imageList.Images.IndexOfKey(key);
            var needThumbnail = GetNeedThumbnail(shellItem);
            return new { imageIndex, needThumbnail };
        }

        /// <summary>
        /// Adds the item's shell icon under the key on first use, then returns the key's index.
        /// </summary>
        private int IndexOfShellIcon(string key, ShellItem shellItem)
        {
            if (!imageList.Images.ContainsKey(key))
            {
                imageList.Images.Add(key, shellItem.ShellIcon);
            }
            return imageList.Images.IndexOfKey(key);
        }

        private static bool GetNeedThumbnail(ShellItem shellItem)
        {
            // Only existing image files get thumbnails. File.Exists is false for a directory, so a
            // folder named "x.jpg" is excluded.
            return shellItem.IsFileSystem && IsImage(shellItem.FileSystemPath) && System.IO.File.Exists(shellItem.FileSystemPath);
        }

        private static bool IsImage(string fileSystemPath)
        {
            var extension = GetExtension(fileSystemPath);
            return imageExtensions.Contains(extension);
        }

        private static string GetExtension(string fileSystemPath)
        {
            var extension = System.IO.Path.GetExtension(fileSystemPath);
            // Lowercased, so ".JPG" becomes ".jpg". A path without an extension gives an empty
            // string.
            return (extension ?? "").ToLower();
        }
    }
}
