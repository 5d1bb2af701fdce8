/*
 * Help, error-report, update-check and about services, each showing its outcome through the
 * IMessagingService passed to its constructor. The report and the update check read their
 * locations from Settings.Default and place relative ones under AppFolders.Data. The update check
 * compares AppInfo.Version, and the about box shows it.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Mars.Common;
using Mars.Common.Core.Environment;
using Mars.Common.Logging;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Protection;

namespace Mars.quariVia.Core.Services
{
    public class HelpService : IService
    {
        private readonly IMessagingService messagingService;

        public HelpService(IMessagingService messagingService)
        {
            this.messagingService = messagingService;
        }

        public void ShowHelpContent()
        {
            using (var form = new Form { Text = Resources.Main_Help, ClientSize = new System.Drawing.Size(480, 360), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                // Turns LF into CRLF, because a multiline TextBox breaks lines only on CRLF.
                form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, TabStop = false, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = Resources.HelpText.Replace("\n", "\r\n") });
                form.Controls.Add(close);
                // Escape closes the box through the Close button.
                form.CancelButton = close;
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Writes the report into the report folder, which stands for the report server.
        /// </summary>
        public void SendErrorReport()
        {
            // CreateDirectory makes the folder if it is missing and returns it either way.
            var folder = Directory.CreateDirectory(Path.Combine(AppFolders.Data, Settings.Default.ErrorReportFolder)).FullName;
            // Named to the second, so two reports in one second share a name and the later one
            // overwrites the earlier.
            var file = Path.Combine(folder, "ErrorReport-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt");
            // Without a log file, the report is still written, with an empty log section.
            var log = File.Exists(Log.FileName) ? File.ReadAllText(Log.FileName) : "";
            File.WriteAllText(file, string.Format("{0} {1}\r\nOS: {2}\r\n\r\nLog:\r\n{3}", AppInfo.ProductName, AppInfo.Version, Environment.OSVersion, log));
            messagingService.Info("The error report was sent to " + file);
        }
    }

    public class UpdaterService : IService
    {
        private readonly IMessagingService messagingService;

        public UpdaterService(IMessagingService messagingService)
        {
            this.messagingService = messagingService;
        }

        /// <summary>
        /// Reads the newest version from the update address; silent tells only of a newer one.
        /// </summary>
        public void CheckUpdate(bool silent)
        {
            Version newest;
            try
            {
                using (var client = new WebClient())
                {
                    // The trailing slash makes the data folder the base directory, so a relative
                    // address such as the default resolves to a file inside it rather than
                    // replacing its last segment; an absolute address ignores the base. The reply
                    // is trimmed and parsed as a Version, and text that isn't one throws into the
                    // catch below.
                    newest = new Version(client.DownloadString(new Uri(new Uri(AppFolders.Data + "/"), Settings.Default.UpdateAddress)).Trim());
                }
            }
            catch (Exception e)
            {
                Log.WarnFormat("Update check failed: {0}", e.Message);
                if (!silent)
                {
                    messagingService.Exclamation("The update server could not be read: " + e.Message);
                }
                return;
            }

            if (newest > AppInfo.Version)
            {
                messagingService.Info(string.Format("{0} {1} is available; this is {2}.", AppInfo.ProductName, newest, AppInfo.Version));
            }
            else if (!silent)
            {
                messagingService.Info(string.Format("{0} {1} is up to date.", AppInfo.ProductName, AppInfo.Version));
            }
        }
    }

    public class AboutService : IService
    {
        private readonly IMessagingService messagingService;

        public AboutService(IMessagingService messagingService)
        {
            this.messagingService = messagingService;
        }

        public void Show()
        {
            // ProtectionStatus.DemoMode picks the last line.
            messagingService.Info(string.Format("{0}\nVersion {1}\n{2}", AppInfo.ProductName, AppInfo.Version,
                ProtectionStatus.DemoMode ? "Demo mode: no licence, the results are stamped DEMO." : "Licensed."));
        }
    }
}
