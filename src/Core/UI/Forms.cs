using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mars.quariVia.Core.UI
{
    public class CoreMainForm : Form
    {
        public MenuStrip MainMenu { get; } = new MenuStrip();
    }

    /// <summary>
    /// The row of command buttons; hidden buttons leave no gap.
    /// </summary>
    public class CommandsPanel : FlowLayoutPanel
    {
        public void RepositionButtons()
        {
            PerformLayout();
        }
    }

    /// <summary>
    /// A command button to be made: its text, its click and what is done with the button once it
    /// exists.
    /// </summary>
    public class ButtonInfo
    {
        public ButtonInfo(string text, EventHandler click, Action<Button> created)
        {
            Text = text;
            Click = click;
            Created = created;
        }

        public string Text { get; }

        public EventHandler Click { get; }

        public Action<Button> Created { get; }
    }

    public static class InputDialog
    {
        /// <summary>
        /// Returns the text entered, or null when the dialog is canceled.
        /// </summary>
        public static string Ask(string title, bool password)
        {
            using (var form = new Form { Text = title, ClientSize = new Size(300, 96), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var box = new TextBox { Location = new Point(12, 34), Width = 276, UseSystemPasswordChar = password };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 64) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 64) };
                form.Controls.AddRange(new Control[] { new Label { Text = title.Replace("&", "").TrimEnd('.'), Location = new Point(12, 12), AutoSize = true }, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK ? box.Text : null;
            }
        }
    }
}
