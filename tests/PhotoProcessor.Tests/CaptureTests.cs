/*
 * Runs the capture commands through the live window against photos made by Window.Photo, which
 * ImageProcessing handles. A photo with a spot of a second colour is cropped, a single-colour
 * photo has no face, and text saved as .jpg can't be read. The tests cover output place and
 * format, the overwrite choices, moving photos without a face, removing sources, the error dialog,
 * cancel confirmation, refusals before a batch and capture for a TWAIN client. Questions are
 * answered by TestMessaging.Answer, and the batch summary is read from the last recorded message.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Mars.quariVia.PhotoProcessor.Gui;
using Mars.quariVia.PhotoProcessor.Gui.Controls;
using Xunit;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;
using Texts = Mars.quariVia.PhotoProcessor.Gui.Properties.Resources;

namespace PhotoProcessor.Tests
{
    public class CaptureTests
    {
        /// <summary>
        /// Sends output to a fresh out folder instead of the source folder and returns that path,
        /// which is the value of the assignment.
        /// </summary>
        private static string Output(Window window)
        {
            GuiSettings.Default.PlaceInSource = false;
            return GuiSettings.Default.Destination = Directory.CreateDirectory(Path.Combine(window.Folder, "out")).FullName;
        }

        [Fact]
        public void Capture_to_file_writes_each_cropped_stamped_photo_into_the_destination_and_reports()
        {
            using (var window = new Window())
            {
                window.Photo("a.jpg", Color.White, Color.Black);
                window.Photo("b.jpg", Color.White, Color.Black);
                var output = Output(window);
                // Format 2 gives PNG files and, further on, 1 gives .jpeg, so a.jpg comes out as
                // a.png.
                GuiSettings.Default.DestinationFormat = 2;
                window.Open();
                window.Select("a.jpg", "b.jpg");
                window.Run("Capture to file");

                Assert.True(window.Completed);
                Assert.Contains("2 files: 2 processed, 0 without a face, 0 canceled", window.Messaging.Messages.Last());
                // The summary is expected on the test's own thread, which is the thread running
                // the form.
                Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, window.Messaging.InfoThread);
                var bar = window.Find<ProgressForm>().progressBar;
                Assert.Equal(new[] { 2, 2 }, new[] { bar.Value, bar.Maximum });
                foreach (var name in new[] { "a.png", "b.png" })
                {
                    using (var image = new Bitmap(Path.Combine(output, name)))
                    {
                        // An 80x60 photo is cropped to 3:4. Width is the smaller of 80 and 60*3/4
                        // = 45, height is 45*4/3 = 60, and the crop starts at x = (80 - 45)/2 =
                        // 17, y = 0.
                        Assert.Equal(new Size(45, 60), image.Size);
                        Assert.Equal(ImageFormat.Png, image.RawFormat);
                        // Some pixel must be clearly redder than it is green; white and black
                        // can't give that, so it must come from the stamp put on the photo.
                        Assert.Contains(Enumerable.Range(0, 45 * 60).Select(i => image.GetPixel(i % 45, i / 45)), pixel => pixel.R > pixel.G + 40);
                    }
                }
            }
        }

        [Fact]
        public void Photos_are_written_next_to_their_sources_in_a_folder_with_a_space()
        {
            using (var window = new Window())
            {
                var folder = Directory.CreateDirectory(Path.Combine(window.Folder, "My Photos")).FullName;
                window.Photo("My Photos/a.png", Color.White, Color.Black);
                // PlaceInSource stays at its reset default, and the output is expected beside its
                // source as a.jpeg.
                GuiSettings.Default.DestinationFormat = 1;
                window.Open(folder);
                window.Select("a.png");
                window.Run("Capture to file");
                Assert.True(File.Exists(Path.Combine(folder, "a.jpeg")));
            }
        }

        [Fact]
        public void An_existing_output_is_asked_for_skipped_or_replaced_as_set()
        {
            using (var window = new Window())
            {
                window.Photo("a.png", Color.White, Color.Black);
                var existing = Path.Combine(Output(window), "a.png");
                window.Open();
                window.Select("a.png");
                // Each tuple gives the overwrite mode, the answer to any question and whether the
                // old file should be replaced; Skip and Replace are expected to ask nothing and
                // ignore the answer.
                foreach (var (mode, answer, replaced) in new[] { (OverwriteFile.Skip, true, false), (OverwriteFile.Ask, false, false), (OverwriteFile.Ask, true, true), (OverwriteFile.Replace, false, true) })
                {
                    // The marker is rewritten and the messages cleared each round, so every round
                    // is judged on its own run only.
                    File.WriteAllText(existing, "old");
                    GuiSettings.Default.Overwrite = (int)mode;
                    window.Messaging.Answer = _ => answer;
                    window.Messaging.Messages.Clear();
                    window.Run("Capture to file");
                    Assert.Equal(mode == OverwriteFile.Ask, window.Messaging.Messages.Any(m => m.Contains(existing)));
                    Assert.Equal(replaced, File.ReadAllText(existing) != "old");
                }
            }
        }

        [Fact]
        public void A_photo_without_a_face_is_counted_and_moved_only_when_moving_is_on()
        {
            using (var window = new Window())
            {
                var unprocessed = Directory.CreateDirectory(Path.Combine(window.Folder, "none")).FullName;
                GuiSettings.Default.DestinationUnprocessed = unprocessed;
                GuiSettings.Default.DestinationFormat = 1;
                foreach (var move in new[] { false, true })
                {
                    // A single-colour photo gives FaceNotFound and is counted as without a face,
                    // not as an error.
                    var photo = window.Photo("plain.png", Color.Green);
                    GuiSettings.Default.MoveUnprocessed = move;
                    window.Open();
                    window.Select("plain.png");
                    window.Run("Capture to file");
                    Assert.Contains("1 files: 0 processed, 1 without a face", window.Messaging.Messages.Last());
                    // Without moving, the photo stays where it is; with moving, it ends up in the
                    // unprocessed folder; either way no output is written.
                    Assert.Equal(!move, File.Exists(photo));
                    Assert.Equal(move, File.Exists(Path.Combine(unprocessed, "plain.png")));
                    Assert.False(File.Exists(Path.ChangeExtension(photo, ".jpeg")));
                }
            }
        }

        [Fact]
        public void Removed_sources_are_deleted_and_dropped_from_the_list()
        {
            using (var window = new Window())
            {
                GuiSettings.Default.Remove = true;
                GuiSettings.Default.DestinationFormat = 1;
                foreach (var recycle in new[] { false, true })
                {
                    var photo = window.Photo("a.png", Color.White, Color.Black);
                    // Both the plain delete and the recycle-bin path must take the file from its
                    // folder, and its row then leaves the list.
                    GuiSettings.Default.RemoveToRecycle = recycle;
                    window.Open();
                    window.Select("a.png");
                    window.Run("Capture to file");
                    Assert.False(File.Exists(photo));
                    Window.Pump(() => !window.Rows.Contains("a.png"));
                }
            }
        }

        [Fact]
        public void An_unreadable_photo_raises_the_error_dialog_which_can_stop_the_batch()
        {
            using (var window = new Window())
            {
                // Text under a .jpg name can't be opened as a bitmap, so ImageProcessing returns
                // Error.
                File.WriteAllText(Path.Combine(window.Folder, "a.jpg"), "not a photo");
                window.Photo("b.png", Color.White, Color.Black);
                var output = Output(window);
                GuiSettings.Default.DestinationFormat = 2;
                window.Messaging.Answer = _ => false;
                window.Open();
                window.Select("a.jpg", "b.png");
                window.Run("Capture to file");
                Assert.Contains(window.Messaging.Messages, m => m.StartsWith(string.Format(Texts.FileProcessingError, Path.Combine(window.Folder, "a.jpg"))));
                // Answering false to the error dialog stops the batch before b.png is processed.
                Assert.False(File.Exists(Path.Combine(output, "b.png")));
            }
        }

        [Fact]
        public void Cancel_asks_once_a_batch_and_counts_the_rest_canceled()
        {
            using (var window = new Window())
            {
                var output = Output(window);
                foreach (var name in new[] { "a.png", "b.png" })
                {
                    window.Photo(name, Color.White, Color.Black);
                }
                window.Open();
                window.Select("a.png", "b.png");
                var cancel = window.Find<ProgressForm>().btnCancel;
                foreach (var confirm in new[] { true, false })
                {
                    // With the reset overwrite setting, the existing a.png makes the batch ask
                    // about it; that question is where the answer below clicks Cancel in
                    // mid-batch.
                    File.WriteAllText(Path.Combine(output, "a.png"), "");
                    var asked = 0;
                    window.Messaging.Answer = m =>
                    {
                        if (m == Texts.ConfirmCancel)
                        {
                            asked++;
                            return confirm;
                        }
                        // Any question other than the cancel confirmation presses the progress
                        // form's Cancel and answers yes.
                        cancel.PerformClick();
                        return true;
                    };
                    window.Run("Capture to file");
                    Assert.Equal(1, asked);
                    // Confirming the cancel ends the batch without success and counts both photos
                    // canceled, a.png included; refusing it lets both finish.
                    Assert.Equal(!confirm, window.Completed);
                    Assert.Contains(confirm ? "2 files: 0 processed, 0 without a face, 2 canceled" : "2 files: 2 processed", window.Messaging.Messages.Last());
                }
            }
        }

        [Fact]
        public void Missing_folders_and_missing_files_are_each_refused_with_their_message()
        {
            using (var window = new Window())
            {
                var photo = window.Photo("a.png", Color.White, Color.Black);
                window.Open();
                window.Select("a.png");
                GuiSettings.Default.PlaceInSource = false;
                // With PlaceInSource off and the destination at its default, the run is expected
                // to refuse with DestinationNotFound.
                window.Run("Capture to file");
                GuiSettings.Default.Destination = window.Folder;
                GuiSettings.Default.MoveUnprocessed = true;
                // The destination now exists, but moving is on with the default unprocessed
                // folder, which gives the second refusal.
                window.Run("Capture to file");
                GuiSettings.Default.MoveUnprocessed = false;
                File.Delete(photo);
                // The row is still selected but its file is gone, so there is nothing to process.
                window.Run("Capture to file");
                // Exactly these three messages: each refusal comes alone, before any batch starts.
                Assert.Equal(new[] { Texts.DestinationNotFound, Texts.UnprocessedDestinationNotFound, Texts.NothingToProcess }, window.Messaging.Messages);
            }
        }

        [Fact]
        public void Capture_to_TWAIN_takes_one_photo_into_the_clients_file_and_only_in_TWAIN_mode()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // The /twain argument and a file path start the window for a TWAIN client, which
            // receives the 45x60 crop in that file.
            using (var window = new Window("/twain", file))
            {
                window.Photo("a.jpg", Color.White, Color.Black);
                window.Photo("b.png", Color.White, Color.Black);
                window.Open();
                window.Select("a.jpg", "b.png");
                window.Run("Capture to TWAIN");
                Assert.Equal("Please select exactly one image.", window.Messaging.Messages.Last());
                window.Select("a.jpg");
                window.Run("Capture to TWAIN");
                Assert.Equal(new Size(45, 60), new Bitmap(file).Size);
            }

            using (var window = new Window())
            {
                window.Photo("a.png", Color.White, Color.Black);
                window.Open();
                window.Select("a.png");
                // Outside TWAIN mode the button is still visible, since Button only finds visible
                // ones, but it is disabled.
                Assert.False(window.Button("Capture to TWAIN").Enabled);
            }
        }

        [Fact]
        public void Capture_to_clipboard_is_not_supported_yet()
        {
            using (var window = new Window())
            {
                window.Photo("a.png", Color.White, Color.Black);
                window.Open();
                window.Select("a.png");
                window.Run("Capture to clipboard");
                Assert.Equal("Capturing to clipboard isn't supported yet.", window.Messaging.Messages.Last());
            }
        }
    }
}
