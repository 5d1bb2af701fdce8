using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Logging;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

namespace PhotoProcessor.Tests
{
    public class HelpTests
    {
        [Fact]
        public void Help_shows_the_help_text_and_about_names_product_version_and_demo()
        {
            using (var window = new Window())
            {
                TextBox text = null;
                Window.OnDialog(dialog =>
                {
                    // Single: the help dialog is expected to hold exactly one text box.
                    text = Window.All(dialog).OfType<TextBox>().Single();
                    ((Button)dialog.CancelButton).PerformClick();
                });
                window.MenuItem("Help").PerformClick();
                Assert.True(text.ReadOnly);
                Assert.StartsWith("Photo Processor crops the photos", text.Text);
                window.MenuItem("About...").PerformClick();
                // Demo mode is expected because ProtectionStatus.DemoMode always returns true.
                Assert.Matches("^Photo Processor\nVersion 1\\.0\\.0\\.0\nDemo mode", window.LastMessage);
            }
        }

        [Fact]
        public void The_update_check_tells_of_a_newer_version_of_the_same_one_and_of_an_unreadable_address()
        {
            using (var window = new Window())
            {
                var file = Path.Combine(window.Folder, "version.txt");
                CoreSettings.Default.UpdateAddress = new Uri(file).AbsoluteUri;
                // A newer version, the same version written in full, and a deleted file, each
                // paired with part of the reply it should give.
                foreach (var (version, answer) in new[] { ("1.0.1", "1.0.1 is available"), ("1.0.0.0", "is up to date"), (null, "could not be read") })
                {
                    if (version != null)
                    {
                        File.WriteAllText(file, version);
                    }
                    else
                    {
                        File.Delete(file);
                    }
                    window.MenuItem("Check for updates").PerformClick();
                    Assert.Contains(answer, window.LastMessage);
                }
            }
        }

        [Fact]
        public void An_error_report_holds_the_log_and_its_message_names_the_file()
        {
            using (var window = new Window())
            {
                Log.WarnFormat("test warning {0}", 42);
                window.MenuItem("Send error report").PerformClick();
                // The message ends with the report's path, cut out after the fixed prefix.
                var report = File.ReadAllText(window.LastMessage.Substring("The error report was sent to ".Length));
                Assert.StartsWith("Photo Processor 1.0.0.0", report);
                Assert.Contains("test warning 42", report);
            }
        }

        [Fact]
        public void Exit_and_close_close_the_window_and_save_the_settings()
        {
            foreach (var command in new[] { "E&xit", "Close" })
            {
                using (var window = new Window())
                {
                    // The command's own text is a marker that must survive a Reload from the saved
                    // settings.
                    GuiSettings.Default.Destination = command;
                    (command == "Close" ? (Action)window.Button(command).PerformClick : window.MenuItem(command).PerformClick)();
                    Assert.True(window.Form.IsDisposed);
                    GuiSettings.Default.Reload();
                    Assert.Equal(command, GuiSettings.Default.Destination);
                }
            }
        }
    }
}
