/*
 * Deletes files either permanently or to the recycle bin, raising OnFileDelete with the path
 * before each delete.
 */
using System;
using Mars.Common.Tools;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
    public class FileSystemService : IFileSystemService
    {
        public void DeleteFileToRecycleBin(string path)
        {
            OnFileDelete.Invoke(this, new EventArgs<string> {Data = path});
            IOUtils.MoveToRecycleBin(path);
        }


        /// <summary>
        /// Starts with an empty handler, so Invoke never meets null. Listeners run before the file
        /// is removed, even if the delete then fails.
        /// </summary>
        public event EventHandler<EventArgs<string>> OnFileDelete = (s, e) => { };

        public void DeleteFile(string path)
        {
            OnFileDelete.Invoke(this, new EventArgs<string> { Data = path });
            System.IO.File.Delete(path);
        }
    }
}
