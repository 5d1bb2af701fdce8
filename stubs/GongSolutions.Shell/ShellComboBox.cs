// Stand-in for the Windows shell library's folder box: lists the selected folder and its parents.
using System;
using System.Windows.Forms;

namespace GongSolutions.Shell
{
    public class ShellComboBox : ComboBox
    {
        private ShellItem selectedFolder;

        public ShellComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            FormattingEnabled = true;
            Format += (s, e) => e.Value = ShowFileSystemPath ? ((ShellItem)e.ListItem).FileSystemPath : ((ShellItem)e.ListItem).DisplayName;
            SelectionChangeCommitted += (s, e) => SelectedFolder = (ShellItem)SelectedItem;
        }

        public bool ShowFileSystemPath { get; set; }

        public event EventHandler SelectedFolderChanged;

        public ShellItem SelectedFolder
        {
            get { return selectedFolder; }
            set
            {
                if (selectedFolder != null && selectedFolder.FileSystemPath == value.FileSystemPath)
                {
                    return;
                }

                selectedFolder = value;
                BeginUpdate();
                Items.Clear();
                for (var folder = value; folder != null; folder = folder.Parent)
                {
                    Items.Insert(0, folder);
                }
                SelectedIndex = Items.Count - 1;
                EndUpdate();
                SelectedFolderChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
