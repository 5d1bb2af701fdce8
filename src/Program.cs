/*
 * Starts the Gui program. It reads the TWAIN arguments, builds the presenter with its program
 * settings and services, and runs its form as the application's main window.
 */
using System;
using System.Windows.Forms;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Services;
using Mars.quariVia.PhotoProcessor.Gui.Services;

namespace Mars.quariVia.PhotoProcessor.Gui
{
    public static class Program
    {
        /// <summary>
        /// "/twain FILE" starts the program for a TWAIN client, which takes the result from FILE.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreatePresenter(args).MainForm);
        }

        public static MainFormPresenter CreatePresenter(string[] args)
        {
            // Only exactly two arguments with "/twain" first select TWAIN mode; anything else
            // clears FileName, which IsTwainMode reads.
            TwainFileTarget.FileName = args.Length == 2 && args[0] == "/twain" ? args[1] : null;
            var presenter = new MainFormPresenter();
            var fileSystem = new FileSystemService();
            // Added before the form loads, so ApplySettings, the options dialog and profiles all
            // include these settings.
            presenter.ProgramSettings.Add(Properties.Settings.Default);
            presenter.FileSystemService = fileSystem;
            // The capturing service shares the presenter's scheduler and messaging service and the
            // same FileSystemService instance.
            presenter.CapturingService = new CapturingService
            {
                UIScheduler = presenter.UIScheduler,
                MessagingService = presenter.MessagingService,
                ProgressForm = new ProgressFormService(presenter.MainForm, new BusyIndicatorService()),
                FileSystem = fileSystem
            };
            return presenter;
        }
    }
}
