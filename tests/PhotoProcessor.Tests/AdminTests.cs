/*
 * Checks the Admin menu through the live window. An empty password is refused, a password is set,
 * and Block parameters then locks. While locked, every settings command and the Profile button
 * answer with a blocked message, and only the right password unlocks. It also checks that Block on
 * exit leaves the saved settings locked, and that profiles are made under a non-blank name,
 * rewritten by Update profile, applied from the Profile button's menu and deleted in the manager.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

namespace PhotoProcessor.Tests
{
    public class AdminTests
    {
        [Fact]
        public void The_lock_refuses_the_settings_commands_and_is_lifted_by_the_right_password_only()
        {
            using (var window = new Window())
            {
                // Type only arms a timer, so it must come before the click, which blocks in the
                // dialog until the timer fills in the text and presses OK.
                Window.Type("");
                window.MenuItem("Password...").PerformClick();
                Assert.Equal("The password can't be empty.", window.LastMessage);
                Window.Type("secret");
                window.MenuItem("Password...").PerformClick();
                window.MenuItem("Block parameters").PerformClick();
                Assert.True(window.MenuItem("Block parameters").Checked);

                // No dialog is queued for these clicks, so a command that opened its dialog while
                // locked would block the test; each is expected to refuse with a message instead.
                foreach (var item in new[] { "&Options...", "&Processing settings...", "Password...", "Update profile", "New profile...", "Profile manager..." })
                {
                    window.MenuItem(item).PerformClick();
                }
                window.Button("Profile").PerformClick();
                // Seven: the six menu commands plus the Profile button.
                Assert.Equal(7, window.Messaging.Messages.Count(m => m.Contains("blocked")));

                // Unlocking goes through the same item and asks for the password; a wrong one
                // leaves Locked set.
                Window.Type("wrong");
                window.MenuItem("Block parameters").PerformClick();
                Assert.Equal("The password is wrong.", window.LastMessage);
                Assert.True(CoreSettings.Default.Locked);
                Window.Type("secret");
                window.MenuItem("Block parameters").PerformClick();
                Assert.False(window.MenuItem("Block parameters").Checked);
            }
        }

        [Fact]
        public void Block_on_exit_locks_the_next_start()
        {
            using (var window = new Window())
            {
                window.MenuItem("Block on exit").PerformClick();
                Assert.True(window.MenuItem("Block on exit").Checked);
            }
            // Disposing the window closes the form, and the lock is expected in the saved settings
            // that Reload reads back.
            CoreSettings.Default.Reload();
            Assert.True(CoreSettings.Default.Locked);
        }

        [Fact]
        public void Profiles_are_made_updated_chosen_from_the_profile_button_and_deleted()
        {
            using (var window = new Window())
            {
                var sub = Directory.CreateDirectory(Path.Combine(window.Folder, "sub")).FullName;
                // A name of a single space is refused like an empty one, and no profile is made,
                // since the manager later lists only p1.
                Window.Type(" ");
                window.MenuItem("New profile...").PerformClick();
                Assert.Equal("The profile needs a name.", window.LastMessage);
                GuiSettings.Default.Destination = "one";
                Window.Type("p1");
                window.MenuItem("New profile...").PerformClick();
                GuiSettings.Default.Destination = "two";
                window.Open(sub);
                // Update profile asks nothing and rewrites p1 with Destination two and the sub
                // folder.
                window.MenuItem("Update profile").PerformClick();
                GuiSettings.Default.Destination = "three";
                window.Open();

                window.Button("Profile").PerformClick();
                var item = (ToolStripMenuItem)window.Presenter.profileMenu.Items[0];
                Assert.Equal(new object[] { "p1", true }, new object[] { item.Text, item.Checked });
                item.PerformClick();
                // Two, not one or three, because choosing the profile restores what the last
                // update stored, folder included.
                Assert.Equal("two", GuiSettings.Default.Destination);
                Assert.Equal(sub, window.Browser.CurrentFolder.FileSystemPath);

                string[] listed = null;
                Window.OnDialog(dialog =>
                {
                    var list = Window.All(dialog).OfType<ListBox>().First();
                    listed = list.Items.Cast<string>().ToArray();
                    list.SelectedIndex = 0;
                    Window.All(dialog).OfType<Button>().First(b => b.Text == "Delete").PerformClick();
                    ((Button)dialog.CancelButton).PerformClick();
                });
                // The delete is expected to last even though the dialog is then closed with
                // Cancel.
                window.MenuItem("Profile manager...").PerformClick();
                Assert.Equal(new[] { "p1" }, listed);
                window.Button("Profile").PerformClick();
                Assert.False(window.Presenter.profileMenu.Items[0].Enabled);
            }
        }
    }
}
