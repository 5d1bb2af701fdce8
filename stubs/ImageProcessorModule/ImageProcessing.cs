// Stand-in for the face-finding engine, which can't be had here: a photo of one single colour has
// no face; any other is cropped around its centre to the 3:4 portrait of an ID photo.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageProcessorModule
{
    public enum ImageProcessorMode { Hidden, Visible }

    public enum ImageProcessorResult { Success, FaceNotFound, Canceled, Error }

    public static class ImageProcessing
    {
        /// <summary>
        /// Processes the file in place; Visible shows the result first, and Cancel there keeps the
        /// file as it is.
        /// </summary>
        public static ImageProcessorResult Process(string fileName, ImageProcessorMode mode)
        {
            Bitmap source;
            try
            {
                source = new Bitmap(fileName);
            }
            catch (Exception)
            {
                return ImageProcessorResult.Error;
            }

            using (source)
            {
                if (IsSingleColour(source))
                {
                    return ImageProcessorResult.FaceNotFound;
                }

                var width = Math.Min(source.Width, source.Height * 3 / 4);
                var height = width * 4 / 3;
                var area = new Rectangle((source.Width - width) / 2, (source.Height - height) / 2, width, height);
                using (var result = source.Clone(area, source.PixelFormat))
                {
                    if (mode == ImageProcessorMode.Visible && !Confirm(result))
                    {
                        return ImageProcessorResult.Canceled;
                    }

                    var format = source.RawFormat;
                    source.Dispose();
                    result.Save(fileName, format);
                }
            }

            return ImageProcessorResult.Success;
        }

        private static bool IsSingleColour(Bitmap image)
        {
            var first = image.GetPixel(0, 0);
            for (var y = 0; y < image.Height; y++)
            {
                for (var x = 0; x < image.Width; x++)
                {
                    if (image.GetPixel(x, y) != first)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool Confirm(Image image)
        {
            using (var form = new Form { Text = "Result", ClientSize = new Size(320, 400), StartPosition = FormStartPosition.CenterParent })
            {
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                form.Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Fill });
                form.Controls.Add(cancel);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
