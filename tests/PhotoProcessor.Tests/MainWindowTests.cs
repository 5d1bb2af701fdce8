/*
 * Checks the main menu's top-level items and the order and text of the command buttons.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PhotoProcessor.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void The_window_has_its_menus_and_command_buttons()
        {
            using (var window = new Window())
            {
                var menus = window.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Select(i => i.Text ?? "").ToArray();
                Assert.Equal(new[] { "&File", "&Capture", "&Admin", "" }, menus);
                // Items[4] indexes all strip items, not only menu items, and is expected to carry
                // the Help tooltip.
                Assert.Equal("Help", window.Form.MainMenuStrip.Items[4].ToolTipText);
                var buttons = window.Find<Mars.quariVia.Core.UI.CommandsPanel>().Controls.Cast<Control>().Select(b => b.Text);
                Assert.Equal(new[] { "Capture to TWAIN", "Capture to file", "Capture to clipboard", "Processing settings", "Profile", "Close" }, buttons);
            }
        }
    }
}
