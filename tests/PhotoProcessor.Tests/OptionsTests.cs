/*
 * Checks the Options dialog and the Processing settings dialog. Settings are changed from inside
 * the open dialog through OnDialog, and the dialog is then closed with OK or Cancel, which shows
 * whether OK keeps and saves the change and whether Cancel drops it. Hiding the TWAIN and
 * clipboard buttons is expected to move Capture to file and rename it. A visible processing window
 * is answered for each photo.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageProcessorModule;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

namespace PhotoProcessor.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void Options_edit_the_interface_and_program_pages_ok_keeps_the_changes_and_cancel_drops_them()
        {
            using (var window = new Window())
            {
                string[] tabs = null, interfaceValues = null;
                // Both buttons are fetched before the options change, because afterwards TWAIN is
                // hidden and the other is renamed, and Button would find neither by its old text.
                var file = window.Button("Capture to file");
                var twain = window.Button("Capture to TWAIN");
                var left = twain.Left;
                var output = Directory.CreateDirectory(Path.Combine(window.Folder, "out")).FullName;
                Window.OnDialog(dialog =>
                {
                    tabs = Window.All(dialog).OfType<TabPage>().Select(tab => tab.Text).ToArray();
                    var grid = Window.All(dialog).OfType<PropertyGrid>().First();
                    interfaceValues = TypeDescriptor.GetProperties(grid.SelectedObject).Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
                    CoreSettings.Default.ShowCaptureToTwainButton = false;
                    CoreSettings.Default.ShowCaptureToClipboardButton = false;
                    GuiSettings.Default.PlaceInSource = false;
                    GuiSettings.Default.Destination = output;
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                window.MenuItem("&Options...").PerformClick();

                Assert.Equal(new[] { "Interface", "Photo Processor" }, tabs);
                Assert.Equal(5, interfaceValues.Count(name => name.StartsWith("Show")));
                Assert.Equal(new[] { false, true }, new[] { twain.Visible, file.Visible });
                // The file button takes the left edge that the hidden TWAIN button had.
                Assert.Equal(left, file.Left);
                // With the other capture buttons hidden it is renamed &Capture, so Run below must
                // use the new name.
                Assert.Equal("&Capture", file.Text);
                CoreSettings.Default.Reload();
                Assert.False(CoreSettings.Default.ShowCaptureToTwainButton);

                window.Photo("a.png", Color.White, Color.Black);
                window.Open();
                window.Select("a.png");
                window.Run("&Capture");
                Assert.True(File.Exists(Path.Combine(output, "a.png")));

                Window.OnDialog(dialog =>
                {
                    // Changed while the dialog is open and then dropped by Cancel, as the next
                    // assert shows.
                    CoreSettings.Default.ShowCaptureToTwainButton = true;
                    ((Button)dialog.CancelButton).PerformClick();
                });
                window.MenuItem("&Options...").PerformClick();
                Assert.False(CoreSettings.Default.ShowCaptureToTwainButton);
                Assert.Equal("&Capture", file.Text);
            }
        }

        [Fact]
        public void Processing_settings_set_to_visible_show_each_result_for_ok_or_cancel()
        {
            using (var window = new Window())
            {
                window.Photo("a.png", Color.White, Color.Black);
                GuiSettings.Default.DestinationFormat = 1;
                window.Open();
                window.Select("a.png");
                Window.OnDialog(dialog =>
                {
                    // Visible makes ImageProcessing show each crop in a modal window with OK and
                    // Cancel.
                    CoreSettings.Default.ProcessingWindowMode = ImageProcessorMode.Visible;
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                window.Button("Processing settings").PerformClick();

                // The queued answer is for that result window: Cancel counts the photo as
                // canceled, and OK lets it be processed.
                Window.OnDialog(dialog => ((Button)dialog.CancelButton).PerformClick());
                window.Run("Capture to file");
                Assert.Contains("0 processed, 0 without a face, 1 canceled", window.LastMessage);
                Window.OnDialog(dialog => ((Button)dialog.AcceptButton).PerformClick());
                window.Run("Capture to file");
                Assert.Contains("1 processed", window.LastMessage);
            }
        }
    }
}
