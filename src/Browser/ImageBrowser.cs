/*
 * A user control that lists one shell folder's contents as large icons in a virtual-mode list view
 * and fills in image thumbnails lazily. Each change of folder, whether from the folder combo box
 * or from Navigate, passes through SelectedFolderChanged. That method empties the thumbnail queue
 * and the image cache, then rebuilds fileViewItems from the sorted and filtered folder. The list
 * view then pulls rows through RetrieveVirtualItem, which queues each item's thumbnail request at
 * most once. The retriever hands its work back to the UI thread through BeginInvoke. fileViewItems
 * is indexed by list-view row, so it is only changed on the UI thread, and ItemDeleting posts its
 * change there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GongSolutions.Shell;
using Mars.Common.Logging;
using Mars.Common.Tools;
using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    public class ImageBrowser : UserControl, IFileBrowser
    {
        /// <summary>
        /// Shared with imageCache and thumbnailRetriever, so icons and thumbnails land in the one
        /// list the view draws from.
        /// </summary>
        private readonly ImageList imageList;
        private readonly ImageCache imageCache;
        /// <summary>
        /// Backing store for the virtual list view: row i is fileViewItems[i]. The whole list is
        /// replaced on every folder change.
        /// </summary>
        private List<FileViewItem> fileViewItems;
        private readonly ThumbnailRetriever thumbnailRetriever;

        private IContainer components;
        private ShellComboBox cmbFolder;
        private SplitContainer splitTopBar;
        private FileListView fileView;
        private FileNameComboBox cmbFileName;

        public string Path
        {
            get { return cmbFolder.SelectedFolder.ToString(); }
            set { cmbFolder.SelectedFolder = new ShellItem(value); }
        }

        public Func<ShellItem, bool> Filter { get; set; }

        public ImageBrowser()
        {
            this.imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
            // No-op initial handlers let the events be raised without null checks. Subscribers
            // cannot remove these lambdas, so the field never becomes null.
            pathChanged = (s, e) => { };
            selectionChanged = (s, e) => { };
            InitializeComponent();
            this.AddBinding(c => c.Path, Settings.Default, ds => ds.Path);
            cmbFolder.SelectedFolderChanged += SelectedFolderChanged;
            cmbFileName.Browser = this;
            cmbFileName.FileNameEntered += (s, e) => SelectFileByName(cmbFileName.Text);
            imageList.ImageSize = new Size(96, 96);
            imageCache = new ImageCache(imageList);
            fileView.LargeImageList = imageList;
            fileView.VirtualMode = true;
            fileView.VirtualItemsSelectionRangeChanged += VirtualItemsSelectionRangeChanged;
            fileView.SelectedIndexChanged += SelectedIndexChanged;
            fileView.RetrieveVirtualItem += RetrieveVirtualItem;
            fileView.ItemActivate += FileViewItemActivate;
            fileView.Back += OnBack;
            // Kept as a delegate so the retriever can ask for a repaint, posted to the UI thread.
            Action invalidate = fileView.Invalidate;
            thumbnailRetriever = new ThumbnailRetriever(imageList, action => BeginInvoke(action), () => BeginInvoke(invalidate)) { ImageSize = imageList.ImageSize };
            // BeginInvoke needs a window handle, so the retriever is only started once the handle
            // exists.
            HandleCreated += (s, e) => thumbnailRetriever.Start();
            // The first listing waits for Load, so it uses whatever folder is selected by then.
            Load += (s, e) => Navigate(cmbFolder.SelectedFolder);
            Filter = NoFilter;
        }

        public static readonly Func<ShellItem, bool> NoFilter = _ => true;

        /// <summary>
        /// The list view calls this for each row it needs to draw. Pending stops the same item from
        /// being queued again on every repaint while its thumbnail is outstanding.
        /// </summary>
        private void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var fileViewItem = fileViewItems[e.ItemIndex];
            e.Item = fileViewItem.ListViewItem;
            if (!fileViewItem.NeedThumbnail || fileViewItem.Pending)
            {
                return;
            }

            fileViewItem.Pending = true;
            thumbnailRetriever.Enqueue(fileViewItem);
        }

        private void SelectedFolderChanged(object sender, EventArgs e)
        {
            // BeginUpdate suspends repainting while the list is rebuilt.
            this.Cursor = Cursors.WaitCursor;
            fileView.BeginUpdate();
            // Queued requests refer to the old folder's items, so they are dropped before the
            // image list is cleared.
            thumbnailRetriever.Clear();
            fileView.SelectedIndices.Clear();
            fileView.Columns.Clear();
            imageCache.Reset();
            var folder = cmbFolder.SelectedFolder;
            IComparer<ShellItem> comparer = new ShellItemComparer();
            // Items are sorted first and then filtered. The virtual size below must equal this
            // count, or RetrieveVirtualItem would index past the list.
            fileViewItems = folder.OrderBy(s => s, comparer).Where(Filter).Select(CreateFileViewItem).ToList();
            fileView.VirtualListSize = fileViewItems.Count;
            fileView.EndUpdate();
            this.Cursor = Cursors.Default;
            // Raised last, after the new list and virtual size are in place.
            pathChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The cached icon index acts as a placeholder. Only items that need a thumbnail are given
        /// their file-system path.
        /// </summary>
        private FileViewItem CreateFileViewItem(ShellItem shellItem)
        {
            var image = imageCache.GetImage(shellItem);
            return image.needThumbnail ? new FileViewItem(shellItem, image.imageIndex, shellItem.FileSystemPath)
                       : new FileViewItem(shellItem, image.imageIndex);
        }

        private void FileViewItemActivate(object sender, EventArgs e)
        {
            // Only the first selected row is used. Activating a file does nothing; only folders
            // are opened.
            var fileViewItem = fileViewItems[fileView.SelectedIndices[0]];
            if (!fileViewItem.ShellItem.IsFolder)
            {
                return;
            }

            Navigate(fileViewItem.ShellItem);
        }

        private void OnBack(object sender, EventArgs e)
        {
            // At the root, Parent is null and Back does nothing.
            if (cmbFolder.SelectedFolder.Parent != null)
            {
                Navigate(cmbFolder.SelectedFolder.Parent);
            }
        }

        private void Navigate(ShellItem folder)
        {
            cmbFolder.SelectedFolder = folder;
            // Rebuilds the list directly, without relying on the combo box raising its own event.
            SelectedFolderChanged(this, EventArgs.Empty);
        }

        private void SelectFileByName(string name)
        {
            // Finds the first row whose text matches case-insensitively, or yields -1 when none
            // does. For example, "img_01.JPG" finds a row titled "IMG_01.jpg".
            var index = fileViewItems.Where(item => item.ListViewItem.Text.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                .Select(item => fileViewItems.IndexOf(item)).DefaultIfEmpty(-1).FirstOrDefault();
            if (index < 0)
            {
                return;
            }

            // Scrolls to the row, then replaces the selection with it and moves focus there so
            // keyboard navigation continues from it.
            fileView.EnsureVisible(index);
            fileView.SelectedIndices.Clear();
            fileViewItems[index].ListViewItem.Selected = true;
            fileView.FocusedItem = fileViewItems[index].ListViewItem;
            fileView.Focus();
        }

        private void SelectedIndexChanged(object sender, EventArgs e)
        {
            selectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// In virtual mode, selecting a range (such as shift-click) raises this event rather than
        /// SelectedIndexChanged, so both forward to SelectionChanged.
        /// </summary>
        private void VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
            selectionChanged(this, EventArgs.Empty);
        }

        EventHandler pathChanged;
        public event EventHandler PathChanged
        {
            add { pathChanged = (EventHandler)Delegate.Combine(pathChanged, value); }
            remove { pathChanged = (EventHandler)Delegate.Remove(pathChanged, value); }
        }

        public void Navigate(string path)
        {
            Navigate(new ShellItem(path));
        }

        EventHandler selectionChanged;
        public event EventHandler SelectionChanged
        {
            add { selectionChanged = (EventHandler)Delegate.Combine(selectionChanged, value); }
            remove { selectionChanged = (EventHandler)Delegate.Remove(selectionChanged, value); }
        }

        public void Start()
        {
            thumbnailRetriever.Start();
        }

        public void Stop()
        {
            thumbnailRetriever.Stop();
        }

        /// <summary>
        /// May be called from another thread, so the removal is posted to the UI thread. The path
        /// match is case-insensitive, and an unknown path is ignored.
        /// </summary>
        public void ItemDeleting(string path)
        {
            Action action = () =>
                {
                    var oldViewItem = fileViewItems.FirstOrDefault(e => e.ShellItem.FileSystemPath.Equals(path, StringComparison.InvariantCultureIgnoreCase));
                    if (oldViewItem == null)
                    {
                        return;
                    }

                    var index = fileViewItems.IndexOf(oldViewItem);
                    // The item leaves the list before the virtual size shrinks, so any row fetch
                    // that follows indexes a list of matching length.
                    fileViewItems.RemoveAt(index);
                    fileView.VirtualListSize -= 1;
                    // Drops the thumbnail cached under this item's path and disposes it.
                    imageCache.RemoveImage(oldViewItem.ImagePath);
                };
            BeginInvoke(action);
        }

        public ShellItem CurrentFolder
        {
            get { return cmbFolder.SelectedFolder; }
            // Unlike Navigate, this setter does not call SelectedFolderChanged itself.
            set { cmbFolder.SelectedFolder = value; }
        }

        public ShellItem[] SelectedItems
        {
            // Maps the selected row indices back to shell items through fileViewItems.
            get { return fileView.SelectedIndices.Cast<int>().Select(i => fileViewItems[i].ShellItem).ToArray(); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The retriever is stopped before the image list it writes into is disposed.
                thumbnailRetriever.Stop();
                imageList.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: a top bar split between the folder combo box and the file-name box, with the
        /// list view below filling the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitTopBar = new SplitContainer();
            this.cmbFolder = new ShellComboBox();
            this.cmbFileName = new FileNameComboBox();
            this.fileView = new FileListView();
            ((ISupportInitialize)(this.splitTopBar)).BeginInit();
            this.splitTopBar.Panel1.SuspendLayout();
            this.splitTopBar.Panel2.SuspendLayout();
            this.splitTopBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitTopBar
            // 
            this.splitTopBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.splitTopBar.Location = new Point(0, 0);
            this.splitTopBar.Margin = new Padding(0, 0, 0, 3);
            this.splitTopBar.Name = "splitTopBar";
            // 
            // splitTopBar.Panel1
            // 
            this.splitTopBar.Panel1.Controls.Add(this.cmbFolder);
            // 
            // splitTopBar.Panel2
            // 
            this.splitTopBar.Panel2.Controls.Add(this.cmbFileName);
            this.splitTopBar.Size = new Size(508, 23);
            this.splitTopBar.SplitterDistance = 350;
            this.splitTopBar.TabIndex = 4;
            // 
            // cmbFolder
            // 
            this.cmbFolder.Dock = DockStyle.Fill;
            this.cmbFolder.Location = new Point(0, 0);
            this.cmbFolder.Name = "cmbFolder";
            this.cmbFolder.ShowFileSystemPath = true;
            this.cmbFolder.Size = new Size(350, 23);
            this.cmbFolder.TabIndex = 2;
            this.cmbFolder.Text = "shellComboBox1";
            // 
            // cmbFileName
            // 
            this.cmbFileName.Dock = DockStyle.Fill;
            this.cmbFileName.FormattingEnabled = true;
            this.cmbFileName.Location = new Point(0, 0);
            this.cmbFileName.Name = "cmbFileName";
            this.cmbFileName.Size = new Size(154, 21);
            this.cmbFileName.TabIndex = 0;
            // 
            // fileView
            // 
            this.fileView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.fileView.HideSelection = false;
            this.fileView.Location = new Point(0, 29);
            this.fileView.Margin = new Padding(0, 3, 0, 0);
            this.fileView.Name = "fileView";
            this.fileView.Size = new Size(508, 334);
            this.fileView.TabIndex = 5;
            this.fileView.UseCompatibleStateImageBehavior = false;
            // 
            // ImageBrowser
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.fileView);
            this.Controls.Add(this.splitTopBar);
            this.Name = "ImageBrowser";
            this.Size = new Size(508, 363);
            this.splitTopBar.Panel1.ResumeLayout(false);
            this.splitTopBar.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitTopBar)).EndInit();
            this.splitTopBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
