/*
 * Runs a batch of image files through a Worker on a background task while a progress form shows
 * the batch and can cancel it, then reports the counts and pushes the result to Completed. Capture
 * builds the worker, wires its events, subscribes to the form's Canceled event and starts the
 * task. Callbacks that touch the UI are marshalled to UIScheduler with
 * Observable.Start(...).First(), which blocks the worker until the UI work finishes. The worker is
 * handed this service as its IImageProcessor. The canceled flag, guarded by pauseLock, is shared
 * between the cancel prompt and Process. UIScheduler, MessagingService, ProgressForm and
 * FileSystem must be set before Capture.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ImageProcessorModule;
using Mars.Common;
using Mars.Common.Tools;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Protection;
using Mars.quariVia.Core.Services;
using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
	public class CapturingService : ICapturingService, IImageProcessor
	{
		private readonly ISubject<bool> completed = new Subject<bool>();
		private readonly object pauseLock = new object();

		/// <summary>
		/// Reset by each Capture, set only after the user confirms a cancel, and read by Process
		/// and by the task to choose the report.
		/// </summary>
		private bool canceled;

		public IObservable<bool> Completed
		{
			get { return completed; }
		}

		public IScheduler UIScheduler { get; set; }

		public IMessagingService MessagingService { get; set; }

		public IProgressFormService ProgressForm { get; set; }

		public IFileSystemService FileSystem { get; set; }

		public void Capture(string[] files, IFileTarget target)
		{
		    canceled = false;
			Worker worker = CreateWorker(files, target);

		    // Disposed when the batch ends, so repeated batches don't stack cancel handlers.
		    var cancelSubscription = Observable.FromEventPattern(
		        h => ProgressForm.Canceled += h,
		        h => ProgressForm.Canceled -= h)
		        .Subscribe(_ => OnCancelRequest());

		    // Created but not started until the progress form is set up and shown, so no worker
		    // callback reaches the form before that.
		    var task = new Task(
		        () =>
		        {
		            Languages.AdjustCurrentThreadCulture();
		            
                    worker.Execute();
		            cancelSubscription.Dispose();
		            // Hops to the UI thread for the report. First makes the task end only after
		            // OnCompleted has run.
		            Observable.Start(() => OnCompleted(!canceled, files.Length, worker), UIScheduler).First();
		        });

		    // Shows "1 of N" before any FileProcessing event arrives. The bar's maximum is N, so
		    // with 5 files SetProgress(5) fills the bar.
		    ProgressForm.SetText(string.Format(Resources.ProgressFileCount, 1, files.Length));
		    ProgressForm.SetProgressLimit(files.Length);
		    ProgressForm.SetProgress(0);
		    ProgressForm.Show();

		    task.Start();
		}

		/// <summary>
		/// Runs on the UI thread; success is false once the user confirmed a cancel.
		/// </summary>
		private void OnCompleted(bool success, int filesCount, Worker worker)
		{
			ProgressForm.Hide();
			string formatString = success ? Resources.SuccessReport : Resources.CanceledReport;
			string message = string.Format(
				formatString,
				filesCount,
				worker.SuccessCount,
				worker.FaceNotFoundCount,
				worker.CanceledCount);

			MessagingService.Info(message);

            completed.OnNext(success);
		}

		private Worker CreateWorker(string[] files, IFileTarget target)
		{
			var imageConverter = GetImageConverter();
			// Settings are read once per batch. The unprocessed destination is passed only when
			// MoveUnprocessed is set, and null otherwise.
			var parameters = new Worker.Parameters(
				files,
				target,
				Settings.Default.MoveUnprocessed ? Settings.Default.DestinationUnprocessed : null,
				Settings.Default.Remove, 
				Settings.Default.RemoveToRecycle);
			var worker = new Worker(parameters, this, imageConverter, FileSystem);

			worker.QueryFileOverwrite += (sender, e) =>
				Observable.Start(
					() =>
						{
                            // Replace answers yes, Skip answers no, and Ask prompts for each file.
                            // The worker waits on First until e.ShouldOverwrite has been set.
                            var overwrite = (OverwriteFile)Settings.Default.Overwrite;
						    e.ShouldOverwrite = overwrite == OverwriteFile.Replace ||
                                (overwrite == OverwriteFile.Ask &&
						         MessagingService.QuestionDialog(string.Format(Resources.ConfirmFileOverwrite, e.FileName)));
                        }, UIScheduler).First();

			worker.FileProcessing +=(obj, args) =>
			                        Observable.Start(() => ProgressForm.SetText(string.Format(Resources.ProgressFileCount, args.Data, files.Length)), UIScheduler).First();

			// Data is one-based, so the last file fills the bar.
			worker.FileProcessed +=
				(obj, args) => Observable.Start(() => ProgressForm.SetProgress(args.Data), UIScheduler).First();

			// Runs on the thread that raises FileError, not through UIScheduler. When ErrorDialog
			// returns false, args.Cancel is set for the worker to read.
			worker.FileError += (obj, args) =>
				{
					string message = string.Format(Resources.FileProcessingError, args.FileName) + "\n\n" + args.Error;
					if (!MessagingService.ErrorDialog(message))
					{
						args.Cancel = true;
					}
				};

			worker.ProcessingError +=
				(obj, args) => MessagingService.Exclamation(Resources.ProcessingError + "\n\n" + args.Data);

			// Queued on the UI thread without waiting, unlike the other handlers.
			worker.Completed += (obj, args) => Observable.Start(() => ProgressForm.Hide(), UIScheduler);

			return worker;
		}

		private static ImageFormatConverter GetImageConverter()
		{
			// Setting 0 means the default converter. Any other value indexes Infos, so 2 selects
			// Infos[2].
			if (Settings.Default.DestinationFormat != 0)
			{
				return new ImageFormatConverter(ImageFormatConverter.Infos[Settings.Default.DestinationFormat]);
			}

			return ImageFormatConverter.Default;
		}

	    private void OnCancelRequest()
	    {
            lock (pauseLock)
            {
                // Holds pauseLock while the question is open, so a Process call blocks at its own
                // lock until the user answers. Once canceled is set, further clicks ask nothing.
                if ( !canceled && MessagingService.QuestionDialog(Resources.ConfirmCancel))
                {
                    canceled = true;

                }
            }
	    }

        public ImageProcessorResult Process(string fileName)
        {
            lock (pauseLock)
            {
                // After a confirmed cancel, each remaining file returns Canceled without being
                // processed.
                if (canceled)
                    return ImageProcessorResult.Canceled;
            }

            var result = ImageProcessorResult.Error;

            // Processing and the demo stamp run on the UI thread. First waits for them and
            // rethrows any failure on the worker's thread, so result is assigned before it is
            // returned.
            Observable.Start(() =>
                {
                    // The mode comes from the Core settings, not from this GUI's settings.
                    var mode = (ImageProcessorMode)Mars.quariVia.Core.Properties.Settings.Default.ProcessingWindowMode;

                    result = ImageProcessing.Process(fileName, mode);

                    DrawDemoText(fileName);

                }, UIScheduler).First();
            return result;
        }

        private static void DrawDemoText(string filename)
        {
            // Outside demo mode the file is left exactly as processing wrote it.
            if (!ProtectionStatus.DemoMode)
                return;

            // The stamped image is saved to a side file because the Bitmap keeps the source open
            // until it is disposed. The original is replaced only after the using block.
            var newFile = filename + "____$$";
            using (var image = new System.Drawing.Bitmap(filename))
            {
                var demoText = string.Format(TxtRes.DemoText, AppInfo.ProductName);
                DrawingUtils.DrawDemoText(image, demoText);
                image.Save(newFile);
            }

            File.Delete(filename);
            File.Move(newFile, filename);
        }
    }
}
