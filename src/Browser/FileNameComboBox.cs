using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>
    /// The name box of the browser: shows the name of the file chosen in the list; Enter opens a
    /// folder path typed in it, through Browser, or else raises FileNameEntered.
    /// </summary>
    public class FileNameComboBox : ComboBox
    {
        private IFileBrowser browser;

        public event EventHandler FileNameEntered;

        public IFileBrowser Browser
        {
            get { return browser; }
            set
            {
                browser = value;
                browser.SelectionChanged += (s, e) =>
                {
                    var file = browser.SelectedItems.FirstOrDefault(item => !item.IsFolder);
                    if (file != null)
                    {
                        Text = file.DisplayName;
                    }
                };
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }

            var folder = Path.Combine(browser.CurrentFolder.FileSystemPath, Text);
            if (Directory.Exists(folder))
            {
                browser.Navigate(folder);
            }
            else
            {
                FileNameEntered?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
