/*
 * Makes thumbnails on one background thread fed by a locked queue. Enqueue and Start pulse the
 * queue's monitor so the waiting thread checks again. Stop only clears the running flag, so the
 * thread finishes its current item and then waits. Each bitmap is built off the UI thread and
 * added to the image list through the invoke action, and then invalidate is called from the worker
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using Mars.Common.Logging;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
    /// <summary>
    /// Makes the thumbnails of the queued rows on a background thread, while started. Each result
    /// is handed to the invoke action, which adds it to the image list on the UI thread, and then
    /// the list is repainted.
    /// </summary>
    public class ThumbnailRetriever
    {
        private readonly ImageList imageList;
        private readonly Action<Action> invoke;
        private readonly Action invalidate;
        /// <summary>
        /// The queue is also the lock for running; every read and write of both happens inside
        /// lock(queue).
        /// </summary>
        private readonly Queue<FileViewItem> queue = new Queue<FileViewItem>();
        private Thread thread;
        private bool running;

        public ThumbnailRetriever(ImageList imageList, Action<Action> invoke, Action invalidate)
        {
            this.imageList = imageList;
            this.invoke = invoke;
            this.invalidate = invalidate;
        }

        public Size ImageSize { get; set; }

        public void Enqueue(FileViewItem item)
        {
            lock (queue)
            {
                queue.Enqueue(item);
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// Drops rows not yet taken; a row already dequeued is still finished and added.
        /// </summary>
        public void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        public void Start()
        {
            lock (queue)
            {
                running = true;
                Monitor.Pulse(queue);
            }

            // Only the first Start makes the thread; later calls just resume it. The thread loops
            // forever, and as a background thread it doesn't keep the process alive.
            if (thread == null)
            {
                thread = new Thread(Run) { IsBackground = true, Name = "Thumbnails" };
                thread.Start();
            }
        }

        public void Stop()
        {
            lock (queue)
            {
                running = false;
            }
        }

        private void Run()
        {
            while (true)
            {
                FileViewItem item;
                lock (queue)
                {
                    // This is a loop, not a single wait, because a pulse can arrive while stopped
                    // or while the queue is empty.
                    while (!running || queue.Count == 0)
                    {
                        Monitor.Wait(queue);
                    }
                    item = queue.Dequeue();
                }

                try
                {
                    var thumbnail = CreateThumbnail(item.ImagePath);
                    invoke(() =>
                    {
                        // Images are keyed by path, so the row picks up its thumbnail by ImageKey
                        // rather than by index.
                        imageList.Images.Add(item.ImagePath, thumbnail);
                        item.ListViewItem.ImageKey = item.ImagePath;
                    });
                    invalidate();
                }
                catch (Exception e)
                {
                    // A failed image is logged and skipped, and the thread goes on with the next
                    // row.
                    Log.WarnFormat("Can't make a thumbnail of {0}: {1}", item.ImagePath, e.Message);
                }
            }
        }

        /// <summary>
        /// The whole image scaled into ImageSize, centred on a transparent square.
        /// </summary>
        private Bitmap CreateThumbnail(string path)
        {
            using (var image = Image.FromFile(path))
            {
                // Fits the whole image: ImageSize 96x96 and a 400x300 image give scale 0.24, so
                // 96x72 is drawn at (0, 12).
                var scale = Math.Min((float)ImageSize.Width / image.Width, (float)ImageSize.Height / image.Height);
                var width = (int)(image.Width * scale);
                var height = (int)(image.Height * scale);
                var thumbnail = new Bitmap(ImageSize.Width, ImageSize.Height);
                using (var graphics = Graphics.FromImage(thumbnail))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(image, (ImageSize.Width - width) / 2, (ImageSize.Height - height) / 2, width, height);
                }
                return thumbnail;
            }
        }
    }
}
