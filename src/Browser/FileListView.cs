using System;
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>
    /// The list of the browser; Backspace raises Back.
    /// </summary>
    public class FileListView : ListView
    {
        public event EventHandler Back;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Back)
            {
                Back?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
