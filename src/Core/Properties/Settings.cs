/*
 * Holds the core's user-scoped settings in one synchronized instance, stored through
 * CoreSettingsProvider. Each property reads and writes the base indexer under its own name and
 * casts the stored object to the property's type. When no stored value exists, the string in
 * DefaultSettingValue is converted to that type.
 */
using System.ComponentModel;
using System.Configuration;
using ImageProcessorModule;

namespace Mars.quariVia.Core.Properties
{
    /// <summary>
    /// The core's settings; the options pages show the Interface and Processing categories.
    /// </summary>
    [SettingsProvider(typeof(CoreSettingsProvider))]
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes the shared instance lock its value access, so several threads can use
        /// it.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Category puts this on the Interface page. The indexer key must name a declared setting,
        /// so renaming the property without its key makes access throw, and renaming both leaves
        /// earlier stored values unread.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True"), Category("Interface")]
        public bool ShowCaptureToTwainButton
        {
            get { return (bool)this["ShowCaptureToTwainButton"]; }
            set { this["ShowCaptureToTwainButton"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True"), Category("Interface")]
        public bool ShowCaptureToFileButton
        {
            get { return (bool)this["ShowCaptureToFileButton"]; }
            set { this["ShowCaptureToFileButton"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True"), Category("Interface")]
        public bool ShowCaptureToClipboardButton
        {
            get { return (bool)this["ShowCaptureToClipboardButton"]; }
            set { this["ShowCaptureToClipboardButton"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True"), Category("Interface")]
        public bool ShowProfileButton
        {
            get { return (bool)this["ShowProfileButton"]; }
            set { this["ShowProfileButton"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True"), Category("Interface")]
        public bool ShowCloseButton
        {
            get { return (bool)this["ShowCloseButton"]; }
            set { this["ShowCloseButton"] = value; }
        }

        /// <summary>
        /// "Hidden" must be a member name of ImageProcessorMode for the default to convert;
        /// Category puts this on the Processing page.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Hidden"), Category("Processing")]
        public ImageProcessorMode ProcessingWindowMode
        {
            get { return (ImageProcessorMode)this["ProcessingWindowMode"]; }
            set { this["ProcessingWindowMode"] = value; }
        }

        /// <summary>
        /// This and the settings below have no Category, so they fall outside the Interface and
        /// Processing pages; OptionsService.Show refuses to open while this is true.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Locked
        {
            get { return (bool)this["Locked"]; }
            set { this["Locked"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LockOnExit
        {
            get { return (bool)this["LockOnExit"]; }
            set { this["LockOnExit"] = value; }
        }

        /// <summary>
        /// The SHA-256 hash of the admin password, empty when none is set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AdminPasswordHash
        {
            get { return (string)this["AdminPasswordHash"]; }
            set { this["AdminPasswordHash"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Profile
        {
            get { return (string)this["Profile"]; }
            set { this["Profile"] = value; }
        }

        /// <summary>
        /// Where the newest version is read; a relative address is taken from the program's folder.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("latest-version.txt")]
        public string UpdateAddress
        {
            // UpdaterService resolves a relative value against a base built from AppFolders.Data,
            // so the default names a file in that folder.
            get { return (string)this["UpdateAddress"]; }
            set { this["UpdateAddress"] = value; }
        }

        /// <summary>
        /// Where error reports are written; a relative folder is taken from the program's folder.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Reports")]
        public string ErrorReportFolder
        {
            // HelpService combines this with AppFolders.Data; Path.Combine keeps an absolute
            // folder as given.
            get { return (string)this["ErrorReportFolder"]; }
            set { this["ErrorReportFolder"] = value; }
        }
    }
}
