using System.Windows.Forms;
using GongSolutions.Shell;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>
    /// A row of the browser. A row with an image path wants a thumbnail, which is then shown
    /// under that path as its key.
    /// </summary>
    public class FileViewItem
    {
        public FileViewItem(ShellItem shellItem, int imageIndex, string imagePath = null)
        {
            ShellItem = shellItem;
            ImagePath = imagePath;
            ListViewItem = new ListViewItem(shellItem.DisplayName, imageIndex);
        }

        public ShellItem ShellItem { get; }

        public string ImagePath { get; }

        public ListViewItem ListViewItem { get; }

        public bool NeedThumbnail
        {
            get { return ImagePath != null; }
        }

        /// <summary>
        /// Set once the thumbnail is asked for.
        /// </summary>
        public bool Pending { get; set; }
    }
}
