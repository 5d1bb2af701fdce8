/*
 * Runs a batch of files one at a time on the calling thread. For each file, FileProcessing is
 * raised, then ProcessFile converts the source to the output name chosen by the target, runs the
 * image processor on that output and cleans up according to the result, then FileProcessed is
 * raised. Subscribers steer the run through QueryFileOverwrite and FileError's Cancel, and the
 * three counters tally the outcomes. An exception that escapes ProcessFile, for example from an
 * event handler, ends the loop and is reported through ProcessingError; Completed is raised after
 * either path.
 */
using System;
using System.IO;
using ImageProcessorModule;
using Mars.Common.Tools;
using Mars.quariVia.Core;
using Mars.quariVia.PhotoProcessor.Gui;

namespace Mars.quariVia.PhotoProcessor
{
    /// <summary>
    /// ShouldOverwrite defaults to false, so without a subscriber, existing outputs are skipped.
    /// </summary>
    public class FileOverwriteEventArgs : EventArgs
    {
        public string FileName { get; set; }

        public bool ShouldOverwrite { get; set; }
    }

    public class FileErrorEventArgs : EventArgs
    {
        public string FileName { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// Defaults to false, so without a subscriber, the batch goes on after an error.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Processes a batch of files one after the other into the target, on the calling thread.
    /// </summary>
    public class Worker
    {
        public class Parameters
        {
            /// <summary>
            /// A null unprocessedFolder leaves the sources without a face where they are.
            /// </summary>
            public Parameters(string[] files, IFileTarget target, string unprocessedFolder, bool remove, bool removeToRecycle)
            {
                Files = files;
                Target = target;
                UnprocessedFolder = unprocessedFolder;
                Remove = remove;
                RemoveToRecycle = removeToRecycle;
            }

            public string[] Files { get; }

            public IFileTarget Target { get; }

            public string UnprocessedFolder { get; }

            public bool Remove { get; }

            public bool RemoveToRecycle { get; }
        }

        private readonly Parameters parameters;
        private readonly IImageProcessor processor;
        private readonly ImageFormatConverter converter;
        private readonly IFileSystemService fileSystem;

        public Worker(Parameters parameters, IImageProcessor processor, ImageFormatConverter converter, IFileSystemService fileSystem)
        {
            this.parameters = parameters;
            this.processor = processor;
            this.converter = converter;
            this.fileSystem = fileSystem;
        }

        public event EventHandler<EventArgs<int>> FileProcessing;

        public event EventHandler<EventArgs<int>> FileProcessed;

        public event EventHandler<FileOverwriteEventArgs> QueryFileOverwrite;

        public event EventHandler<FileErrorEventArgs> FileError;

        public event EventHandler<EventArgs<string>> ProcessingError;

        public event EventHandler Completed;

        /// <summary>
        /// Skipped files and files that raised FileError are counted in none of the three totals.
        /// </summary>
        public int SuccessCount { get; private set; }

        public int FaceNotFoundCount { get; private set; }

        public int CanceledCount { get; private set; }

        /// <summary>
        /// Files are numbered from 1 in FileProcessing and FileProcessed.
        /// </summary>
        public void Execute()
        {
            try
            {
                for (var i = 0; i < parameters.Files.Length; i++)
                {
                    FileProcessing?.Invoke(this, new EventArgs<int> { Data = i + 1 });
                    var goOn = ProcessFile(parameters.Files[i]);
                    // Raised even for the file that stops the batch, before the loop breaks.
                    FileProcessed?.Invoke(this, new EventArgs<int> { Data = i + 1 });
                    if (!goOn)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is passed on; the files not yet reached are left untouched.
                ProcessingError?.Invoke(this, new EventArgs<string> { Data = e.Message });
            }

            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns false when the batch is to stop. When the output is the source itself, neither
        /// is deleted.
        /// </summary>
        private bool ProcessFile(string source)
        {
            // With a JPEG converter, "a.png" becomes "a.jpeg" before the target maps it; the
            // default converter keeps ".png".
            var output = parameters.Target.GetFileName(Path.ChangeExtension(source, converter.GetExtension(source)));
            // An exact string comparison; when it is true, the processor rewrites the source
            // itself.
            var inPlace = output == source;
            string error;
            try
            {
                if (File.Exists(output))
                {
                    var query = new FileOverwriteEventArgs { FileName = output };
                    QueryFileOverwrite?.Invoke(this, query);
                    if (!query.ShouldOverwrite)
                    {
                        // A skipped file lets the batch go on.
                        return true;
                    }
                }

                converter.Convert(source, output);
                // The processor works on the output file, never on the source.
                var result = processor.Process(output);
                if (result == ImageProcessorResult.Success)
                {
                    SuccessCount++;
                    // The source is removed only on success and only when it is a different file
                    // from the output.
                    if (parameters.Remove && !inPlace)
                    {
                        if (parameters.RemoveToRecycle)
                        {
                            fileSystem.DeleteFileToRecycleBin(source);
                        }
                        else
                        {
                            fileSystem.DeleteFile(source);
                        }
                    }
                    return true;
                }

                if (result == ImageProcessorResult.FaceNotFound || result == ImageProcessorResult.Canceled)
                {
                    if (!inPlace)
                    {
                        // In place, the converted file is the source, so it stays.
                        File.Delete(output);
                    }
                    if (result == ImageProcessorResult.Canceled)
                    {
                        CanceledCount++;
                    }
                    else
                    {
                        FaceNotFoundCount++;
                        if (parameters.UnprocessedFolder != null)
                        {
                            // The source keeps its file name. File.Move throws if that name
                            // already exists there; the catch then reports it through FileError
                            // after FaceNotFoundCount has already counted it.
                            File.Move(source, Path.Combine(parameters.UnprocessedFolder, Path.GetFileName(source)));
                        }
                    }
                    return true;
                }

                // Any other result is treated as a failure for this file.
                error = "The image could not be processed.";
            }
            catch (Exception e)
            {
                error = e.Message;
            }

            var args = new FileErrorEventArgs { FileName = source, Error = error };
            FileError?.Invoke(this, args);
            // Setting Cancel stops the batch.
            return !args.Cancel;
        }
    }
}
