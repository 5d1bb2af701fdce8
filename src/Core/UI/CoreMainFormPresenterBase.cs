/*
 * Builds the main window and the commands every capture program shares. The constructor creates
 * the form, its UI scheduler and its messaging service. It then asks the derived class for the
 * main panel, the command buttons and the main menu. When the form loads, settings are applied
 * before Start runs; when it closes, LockOnExit is folded into Locked and all settings are saved.
 * Profiles are text files of key=value lines taken from the core settings (except the admin ones)
 * and from ProgramSettings. Loading a profile writes its values back, saves them and reapplies the
 * interface; the admin lock guards the password and profile commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Mars.Common;
using Mars.Common.Controls;
using Mars.Common.Core.Environment;
using Mars.Common.Options;
using Mars.quariVia.Core.CaptureDestinations;
using Mars.quariVia.Core.Options;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.Core.UI
{
    /// <summary>
    /// Builds the main window (menu, main panel, command buttons) and holds the commands every
    /// capture program shares: capture, options, admin lock, profiles, help. The window is run
    /// through MainForm; settings are applied and Start called when it loads.
    /// </summary>
    public abstract class CoreMainFormPresenterBase
    {
        /// <summary>
        /// Core settings that stay out of profiles.
        /// </summary>
        private static readonly string[] adminSettings = { "Locked", "LockOnExit", "AdminPasswordHash", "Profile" };

        protected readonly CoreMainForm mainForm;
        protected readonly CommandsPanel commandsPanel;
        /// <summary>
        /// Holds the current capture state; UpdateInterface reads its Value and enables the
        /// controls only while it is false.
        /// </summary>
        protected readonly BehaviorSubject<bool> isCapturing = new BehaviorSubject<bool>(false);
        protected List<MenuItemAdapter> menuItems;
        /// <summary>
        /// Assigned by the derived BuildMainMenu; UpdateInterface sets the check marks on
        /// miAdminLockSettings and miLockOnExit, so these two must be assigned before the form
        /// loads.
        /// </summary>
        protected MenuItemAdapter miOptions, miProcessingSettings, miCaptureToTwain, miCaptureToFile, miCaptureToClipboard,
            miAdminLockSettings, miLockOnExit, miAdminPassword, miUpdateProfile, miNewProfile, miProfileManager;
        /// <summary>
        /// Assigned through the ButtonInfo.Created callbacks while the constructor runs;
        /// FixCaptureButtonsText needs the three capture buttons, and ShowSelectProfileMenu needs
        /// btnSelectProfile.
        /// </summary>
        protected Button btnCaptureToTwain, btnCaptureToFile, btnCaptureToClipboard, btnProcessingSettings, btnSelectProfile, btnClose;
        /// <summary>
        /// Replaced by a new menu on every call to ShowSelectProfileMenu.
        /// </summary>
        internal ContextMenuStrip profileMenu;

        protected CoreMainFormPresenterBase()
        {
            mainForm = new CoreMainForm { Text = AppInfo.ProductName, ClientSize = new Size(800, 560) };
            // ControlScheduler runs scheduled work on the thread that owns mainForm, so callers
            // can hand UI updates back to it.
            UIScheduler = new ControlScheduler(mainForm);
            MessagingService = new MessagingService(mainForm);

            // This and the other abstract calls run inside the base constructor, before the body
            // of the derived constructor has run.
            var mainPanel = CreateMainPanel();
            commandsPanel = new CommandsPanel { Dock = DockStyle.Bottom, AutoSize = true };
            // Each ButtonInfo gives a button its text and click handler; its Created callback lets
            // the derived class keep a reference, for example into btnCaptureToFile.
            foreach (var info in GetButtons())
            {
                var button = new Button { Text = info.Text, AutoSize = true };
                button.Click += info.Click;
                info.Created(button);
                commandsPanel.Controls.Add(button);
            }

            mainForm.MainMenuStrip = mainForm.MainMenu;
            // Docking lays out the last-added control first, so the menu and the bottom command
            // row claim their edges before mainPanel is laid out.
            mainForm.Controls.AddRange(new Control[] { mainPanel, commandsPanel, mainForm.MainMenu });
            // Called after the menu strip is on the form, so menu items the derived class adds
            // appear right away.
            BuildMainMenu();

            mainForm.Load += (s, e) =>
            {
                // Applying settings first means button texts, lock check marks and enabled states
                // already match the saved settings when Start runs.
                ApplySettings();
                Start();
            };
            mainForm.FormClosed += (s, e) =>
            {
                // When LockOnExit is set, the next start is locked; when it is not, Locked keeps
                // its current value and is never cleared here.
                Settings.Default.Locked |= Settings.Default.LockOnExit;
                // Saves the core settings and every entry in ProgramSettings.
                SaveSettings();
            };
        }

        public Form MainForm
        {
            get { return mainForm; }
        }

        public IScheduler UIScheduler { get; set; }

        public IMessagingService MessagingService { get; set; }

        /// <summary>
        /// The program's own settings, kept in profiles beside the core's and shown in the options.
        /// </summary>
        public List<ApplicationSettingsBase> ProgramSettings { get; } = new List<ApplicationSettingsBase>();

        /// <summary>
        /// TwainFileTarget.FileName is set from the "/twain FILE" arguments at startup; non-null
        /// means a TWAIN client is waiting for the result file.
        /// </summary>
        protected bool IsTwainMode
        {
            get { return TwainFileTarget.FileName != null; }
        }

        protected abstract bool IsCaptureEnabled { get; }

        /// <summary>
        /// Core settings come first, followed by the program's own; profiles and SaveSettings both
        /// walk this sequence.
        /// </summary>
        private IEnumerable<ApplicationSettingsBase> AllSettings
        {
            get { return new[] { Settings.Default }.Concat(ProgramSettings); }
        }

        protected abstract Control CreateMainPanel();

        protected abstract void BuildMainMenu();

        protected abstract List<ButtonInfo> GetButtons();

        protected abstract void Start();

        protected abstract void CompactModeChanged();

        protected abstract void UpdateInterface(bool enable);

        protected abstract void CaptureImage(ICaptureDestination destination);

        protected abstract void OnCaptureBefore();

        protected abstract void OnCaptureAfter();

        protected abstract void OnOptionsClick(object sender, EventArgs e);

        /// <summary>
        /// An override should call this base version, or the capture button texts and the lock
        /// check marks will not be refreshed.
        /// </summary>
        protected virtual void ApplySettings()
        {
            FixCaptureButtonsText();
            UpdateInterface();
        }

        protected void UpdateInterface()
        {
            miAdminLockSettings.Checked = Settings.Default.Locked;
            miLockOnExit.Checked = Settings.Default.LockOnExit;
            // Controls are enabled only when no capture is running.
            UpdateInterface(!isCapturing.Value);
        }

        /// <summary>
        /// A single visible capture button reads just "Capture"; several read their own texts.
        /// </summary>
        protected void FixCaptureButtonsText()
        {
            var settings = Settings.Default;
            // All three texts are set, hidden buttons included. For example, with only the File
            // button shown, the count is 1 and it reads "Capture"; with Twain and File shown, the
            // count is 2 and each keeps its own text.
            var single = new[] { settings.ShowCaptureToTwainButton, settings.ShowCaptureToFileButton, settings.ShowCaptureToClipboardButton }.Count(shown => shown) == 1;
            btnCaptureToTwain.Text = single ? Resources.Main_Capture : Resources.Main_CaptureToTwain;
            btnCaptureToFile.Text = single ? Resources.Main_Capture : Resources.Main_CaptureToFile;
            btnCaptureToClipboard.Text = single ? Resources.Main_Capture : Resources.Main_CaptureToClipboard;
        }

        protected void CaptureToFile()
        {
            // Each capture gets a new destination object.
            CaptureImage(new FileCaptureDestination());
        }

        protected void CaptureToTwain()
        {
            CaptureImage(new TwainCaptureDestination());
        }

        protected void CaptureToClipboard()
        {
            CaptureImage(new ClipboardCaptureDestination());
        }

        protected void CloseMainForm()
        {
            mainForm.Close();
        }

        protected void OnExitClick(object sender, EventArgs e)
        {
            CloseMainForm();
        }

        protected OptionsService OptionsServiceFactory()
        {
            // The options dialog shows an Interface page and a file page, then one page per
            // program settings class, each titled with the product name.
            return new OptionsService(MessagingService, new[] { new OptionsPage("Interface", Settings.Default, "Interface"), new FileOptionsPage() }
                .Concat(ProgramSettings.Select(settings => new OptionsPage(AppInfo.ProductName, settings))));
        }

        protected void ShowProcessingSettings()
        {
            // Shows only the Processing page of the core settings.
            new OptionsService(MessagingService, new[] { new OptionsPage("Processing", Settings.Default, "Processing") }).Show();
        }

        protected HelpService HelpServiceFactory()
        {
            return new HelpService(MessagingService);
        }

        protected UpdaterService UpdaterServiceFactory()
        {
            return new UpdaterService(MessagingService);
        }

        protected AboutService AboutServiceFactory()
        {
            return new AboutService(MessagingService);
        }

        #region Admin

        /// <summary>
        /// Shows the locked message and returns false while locked; the password and profile
        /// commands return early on false.
        /// </summary>
        private bool IsUnlocked()
        {
            if (Settings.Default.Locked)
            {
                MessagingService.Exclamation(OptionsService.LockedMessage);
            }
            return !Settings.Default.Locked;
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                // Only this Base64 text of the SHA-256 hash of the UTF-8 bytes is stored; the same
                // password always gives the same string, which is how ToggleLockedMode compares.
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
            }
        }

        /// <summary>
        /// Locking needs nothing; unlocking needs the admin password when one is set.
        /// </summary>
        protected void ToggleLockedMode()
        {
            var settings = Settings.Default;
            // An empty hash means no password is set, so unlocking then asks for nothing.
            if (settings.Locked && settings.AdminPasswordHash.Length > 0)
            {
                var password = InputDialog.Ask(Resources.Main_Password, true);
                // Null means the dialog was canceled; the lock stays as it was.
                if (password == null)
                {
                    return;
                }
                if (Hash(password) != settings.AdminPasswordHash)
                {
                    MessagingService.Exclamation("The password is wrong.");
                    return;
                }
            }

            settings.Locked = !settings.Locked;
            // The flag is saved at once, not only when the form closes.
            settings.Save();
            UpdateInterface();
        }

        protected void ToggleBlockOnExit()
        {
            Settings.Default.LockOnExit = !Settings.Default.LockOnExit;
            Settings.Default.Save();
            UpdateInterface();
        }

        protected void ChangePassword()
        {
            if (!IsUnlocked())
            {
                return;
            }

            var password = InputDialog.Ask(Resources.Main_Password, true);
            // An empty entry is rejected and a canceled dialog changes nothing, so this command
            // never clears a password once one is set.
            if (password == "")
            {
                MessagingService.Exclamation("The password can't be empty.");
            }
            else if (password != null)
            {
                Settings.Default.AdminPasswordHash = Hash(password);
                Settings.Default.Save();
            }
        }

        #endregion

        #region Profiles

        private static string ProfileFolder
        {
            // CreateDirectory does nothing when the folder already exists; calling it on each
            // access means later reads and writes never meet a missing folder.
            get { return Directory.CreateDirectory(Path.Combine(AppFolders.Data, "Profiles")).FullName; }
        }

        private static string ProfileFile(string name)
        {
            // The name is used as given; NewProfile trims it first.
            return Path.Combine(ProfileFolder, name + ".profile");
        }

        private static IEnumerable<string> ProfileNames
        {
            get { return Directory.GetFiles(ProfileFolder, "*.profile").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name); }
        }

        /// <summary>
        /// Each value of the profile with its key, the settings class and property name.
        /// </summary>
        private IEnumerable<Tuple<string, ApplicationSettingsBase, SettingsProperty>> ProfileValues
        {
            get
            {
                // Each key is the settings class's full type name, a dot and the property name.
                // The admin names are filtered out only for the core settings, so a program
                // setting with one of those names would still be stored.
                return AllSettings.SelectMany(settings => settings.Properties.Cast<SettingsProperty>()
                    .Where(property => settings != Settings.Default || !adminSettings.Contains(property.Name))
                    .Select(property => Tuple.Create(settings.GetType().FullName + "." + property.Name, settings, property)));
            }
        }

        private void SaveSettings()
        {
            foreach (var settings in AllSettings)
            {
                settings.Save();
            }
        }

        private void SaveProfile(string name)
        {
            // Each value goes through its type's converter in the invariant culture, giving one
            // "key=value" line that reads back the same whatever the locale; an existing file of
            // that name is overwritten.
            File.WriteAllLines(ProfileFile(name), ProfileValues.Select(value =>
                value.Item1 + "=" + TypeDescriptor.GetConverter(value.Item3.PropertyType).ConvertToInvariantString(value.Item2[value.Item3.Name])));
            // Records which profile is current, then saves that together with all settings.
            Settings.Default.Profile = name;
            SaveSettings();
        }

        private void LoadProfile(string name)
        {
            // Lines are split at the first '=' only, so values containing '=' survive. A line with
            // no '=' throws when pair[1] is read, and a repeated key throws in ToDictionary.
            var lines = File.ReadAllLines(ProfileFile(name)).Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1]);
            // Only keys present both in the file and in the current settings are applied; extra
            // lines are ignored, and settings missing from the file keep their current values.
            foreach (var value in ProfileValues.Where(value => lines.ContainsKey(value.Item1)))
            {
                value.Item2[value.Item3.Name] = TypeDescriptor.GetConverter(value.Item3.PropertyType).ConvertFromInvariantString(lines[value.Item1]);
            }
            Settings.Default.Profile = name;
            SaveSettings();
            // Refreshes button texts and controls for the loaded values.
            ApplySettings();
        }

        protected void NewProfile()
        {
            if (!IsUnlocked())
            {
                return;
            }

            var name = InputDialog.Ask(Resources.Main_MenuNewProfile, false);
            // A name of only spaces is rejected; null means the dialog was canceled, and nothing
            // happens.
            if (name != null && name.Trim().Length == 0)
            {
                MessagingService.Exclamation("The profile needs a name.");
            }
            else if (name != null)
            {
                SaveProfile(name.Trim());
            }
        }

        protected void UpdateProfile()
        {
            if (!IsUnlocked())
            {
                return;
            }

            // An empty Profile means no profile has been saved or loaded yet.
            if (Settings.Default.Profile.Length == 0)
            {
                MessagingService.Exclamation("No profile is loaded: make a new one first.");
                return;
            }
            SaveProfile(Settings.Default.Profile);
        }

        protected void ShowProfileManager()
        {
            if (!IsUnlocked())
            {
                return;
            }

            using (var form = new Form { Text = "Profiles", ClientSize = new Size(300, 240), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(ProfileNames.ToArray<object>());
                var delete = new Button { Text = "Delete", Dock = DockStyle.Bottom };
                delete.Click += (s, e) =>
                {
                    if (list.SelectedItem != null)
                    {
                        // Only the file is deleted; if it was the current profile,
                        // Settings.Default.Profile still names it, and UpdateProfile would write
                        // it again.
                        File.Delete(ProfileFile((string)list.SelectedItem));
                        list.Items.Remove(list.SelectedItem);
                    }
                };
                var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                form.Controls.AddRange(new Control[] { list, delete, close });
                // Escape closes the dialog through the Close button.
                form.CancelButton = close;
                form.ShowDialog(mainForm);
            }
        }

        /// <summary>
        /// A menu of the profiles under the Profile button, the current one checked; choosing one
        /// loads it.
        /// </summary>
        protected void ShowSelectProfileMenu()
        {
            if (!IsUnlocked())
            {
                return;
            }

            // Rebuilt on each call, so the menu lists the profile files on disk at that moment.
            profileMenu = new ContextMenuStrip();
            foreach (var name in ProfileNames)
            {
                // foreach gives each pass its own name variable, so each item loads its own
                // profile.
                profileMenu.Items.Add(new ToolStripMenuItem(name, null, (s, e) => LoadProfile(name)) { Checked = name == Settings.Default.Profile });
            }
            if (profileMenu.Items.Count == 0)
            {
                profileMenu.Items.Add(new ToolStripMenuItem("(no profiles)") { Enabled = false });
            }
            // Opens just below the Profile button.
            profileMenu.Show(btnSelectProfile, new Point(0, btnSelectProfile.Height));
        }

        #endregion
    }
}
