/*
 * Checks the folder browser in the live window. A folder lists its subfolders first and then only
 * its image files. It opens a subfolder on activation and its parent on Backspace, and its last
 * folder is saved on close. The name box selects a file by name regardless of case or opens a
 * typed folder. Thumbnails arrive while events are pumped and stay with their own photo when
 * another file is deleted.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Xunit;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

namespace PhotoProcessor.Tests
{
    public class BrowserTests
    {
        [Fact]
        public void A_folder_lists_its_folders_then_its_images_by_name_opens_and_goes_up_and_is_kept()
        {
            string sub;
            using (var window = new Window())
            {
                sub = Directory.CreateDirectory(Path.Combine(window.Folder, "sub")).FullName;
                window.Photo("b.png", Color.Red);
                window.Photo("A.jpg", Color.Blue);
                // A text file, which the listing is expected to leave out.
                File.WriteAllText(Path.Combine(window.Folder, "t.txt"), "");
                window.Open();
                Assert.Equal(new[] { "sub", "A.jpg", "b.png" }, window.Rows);

                window.Select("sub");
                Window.Raise(window.List, "OnItemActivate", EventArgs.Empty);
                Assert.Equal(sub, window.Browser.CurrentFolder.FileSystemPath);
                // Backspace goes up one level, back to the test folder.
                Window.Raise(window.List, "OnKeyDown", new KeyEventArgs(Keys.Back));
                Assert.Equal(window.Folder, window.Browser.CurrentFolder.FileSystemPath);
                window.Open(sub);
            }

            GuiSettings.Default.Reload();
            // The folder is saved as a file URI, not as the plain path the window set at start.
            Assert.Equal(new Uri(sub).AbsoluteUri, GuiSettings.Default.Path);
        }

        [Fact]
        public void A_typed_name_selects_its_file_and_a_typed_folder_opens()
        {
            using (var window = new Window())
            {
                window.Photo("a.jpg", Color.Blue);
                window.Photo("b.jpg", Color.Red);
                Directory.CreateDirectory(Path.Combine(window.Folder, "sub"));
                window.Open();
                var box = window.Find<FileNameComboBox>();

                // Upper case on purpose: the name should match b.jpg regardless of case.
                box.Text = "B.JPG";
                Window.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal("b.jpg", Assert.Single(window.Browser.SelectedItems).DisplayName);

                box.Text = "sub";
                Window.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal(Path.Combine(window.Folder, "sub"), window.Browser.CurrentFolder.FileSystemPath);
            }
        }

        [Fact]
        public void Each_photo_gets_its_thumbnail_and_keeps_it_when_another_is_deleted()
        {
            using (var window = new Window())
            {
                var a = window.Photo("a.jpg", Color.Blue);
                var b = window.Photo("b.jpg", Color.Red);
                window.Open();
                var images = window.List.LargeImageList;
                Assert.Equal(2, window.Rows.Length);
                // Thumbnails are keyed by full path and come later, so the test pumps until both
                // keys exist.
                Window.Pump(() => images.Images.ContainsKey(a) && images.Images.ContainsKey(b));
                Assert.Equal(new Size(96, 96), images.Images[b].Size);

                window.Presenter.FileSystemService.DeleteFile(a);
                Window.Pump(() => window.List.VirtualListSize == 1);
                Assert.Equal(new[] { "b.jpg" }, window.Rows);
                Assert.Equal(b, window.List.Items[0].ImageKey);
                Assert.False(images.Images.ContainsKey(a));
                var pixel = ((Bitmap)images.Images[images.Images.IndexOfKey(b)]).GetPixel(48, 48);
                // The centre of b's thumbnail is still red, not a's blue, so b kept its own image
                // when the list shrank.
                Assert.True(pixel.R > 200 && pixel.B < 50);
            }
        }
    }
}
