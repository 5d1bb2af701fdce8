/*
 * Builds and runs the options dialog from a list of pages. Show refuses while the settings are
 * locked. Otherwise it puts one tab per page, snapshots every settings object behind the pages and
 * shows the dialog modally. On OK it saves; on any other result it writes the snapshot back.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Options;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.Core.Options
{
    /// <summary>
    /// The page of the file settings; it has none of its own in this program.
    /// </summary>
    public class FileOptionsPage : OptionsPage
    {
        /// <summary>
        /// Filters the core Settings by the category "File".
        /// </summary>
        public FileOptionsPage() : base("File", Properties.Settings.Default, "File")
        {
        }
    }

    /// <summary>
    /// The options dialog: a tab for each page. The pages edit their settings as they are, so OK
    /// saves them and Cancel sets back the values they had.
    /// </summary>
    public class OptionsService : IService
    {
        public const string LockedMessage = "The settings are blocked by the administrator.";

        private readonly IMessagingService messagingService;
        private List<OptionsPage> pages;

        public OptionsService(IMessagingService messagingService, IEnumerable<OptionsPage> pages)
        {
            this.messagingService = messagingService;
            this.pages = pages.ToList();
        }

        public void ExcludePages(Func<OptionsPage, bool> exclude)
        {
            // Cumulative: each call filters what earlier calls left, and it affects only later
            // Show calls.
            pages = pages.Where(page => !exclude(page)).ToList();
        }

        public void Show()
        {
            if (Settings.Default.Locked)
            {
                messagingService.Exclamation(LockedMessage);
                return;
            }

            using (var form = new Form { Text = "Options", ClientSize = new Size(420, 420), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var tabs = new TabControl { Dock = DockStyle.Fill };
                foreach (var page in pages)
                {
                    var tab = new TabPage(page.Title);
                    tab.Controls.Add(page.CreateControl());
                    tabs.TabPages.Add(tab);
                }

                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                // Right-to-left flow puts the first control added, Cancel, at the right edge and
                // OK to its left.
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.Add(tabs);
                form.Controls.Add(buttons);
                // Enter presses OK and Escape presses Cancel.
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                // Taken before ShowDialog because the grids write into the settings while the
                // dialog is open. Distinct keeps one snapshot and one Save per settings object
                // even when several pages share it.
                var values = pages.Select(page => page.Settings).Distinct().ToDictionary(
                    settings => settings, settings => settings.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => settings[p.Name]));
                var result = form.ShowDialog();
                foreach (var entry in values)
                {
                    // Any result other than OK, including closing the window, counts as cancel.
                    if (result == DialogResult.OK)
                    {
                        entry.Key.Save();
                        continue;
                    }

                    foreach (var value in entry.Value)
                    {
                        // Writes each saved value back by name, undoing the edits; nothing is
                        // saved in this case.
                        entry.Key[value.Key] = value.Value;
                    }
                }
            }
        }
    }
}
