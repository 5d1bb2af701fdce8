/*
 * The presenter runs a main window where the user browses image files in a shell browser and sends
 * the selected files to a capturing service. CreateMainPanel builds the browser, filters it to
 * image extensions and wires its path and selection events to settings storage and
 * UpdateInterface. CaptureImage collects the selected files that exist, validates the settings,
 * picks a file target for the destination and hands the work to CapturingService. The interface
 * stays disabled and the browser stopped until the service's Completed stream, observed on the UI
 * scheduler, calls OnCaptureAfter. CapturingService and FileSystemService must be assigned before
 * Start, and CreateMainPanel must run before ApplySettings, Start or UpdateInterface, because all
 * of them use browser.
 */
namespace Mars.quariVia.PhotoProcessor.Gui
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Reactive.Linq;
	using System.Reactive.Concurrency;
	
	using GongSolutions.Shell;
	
	using Mars.Common;
	using Mars.Common.Controls;
	using Mars.Common.Core.Environment;
	using Mars.Common.Options;
	using Mars.Common.Tools;
	using Mars.quariVia.Core;
	using Mars.quariVia.Core.CaptureDestinations;
	using Mars.quariVia.Core.Processing;
	using Mars.quariVia.Core.Properties;
	using Mars.quariVia.Core.UI;
	using Mars.quariVia.Core.Options;
	using Mars.quariVia.PhotoProcessor.Gui.Browser;
	using Mars.quariVia.PhotoProcessor.Gui.Services;

	public class MainFormPresenter: CoreMainFormPresenterBase
	{
		#region Fields
		
		/// <summary>
		/// ImageFilter matches a lowercased extension with the leading dot, as Path.GetExtension
		/// returns it, against this array, so entries only match in that form.
		/// </summary>
		private readonly static string[] imageExtensions = 
			ImageFormatConverter.SourceExtensions;

		/// <summary>
		/// Assigned in CreateMainPanel and null until then; every later member that touches it
		/// depends on that order.
		/// </summary>
		private ImageBrowser browser;
		
		#endregion
		
		#region Properties
		
		protected override bool IsCaptureEnabled
		{
			get	{ return false; }
		}
		
		/// <summary>
		/// Start subscribes to this service's Completed stream, so it must be set before Start
		/// runs.
		/// </summary>
		public ICapturingService CapturingService
		{
			get; set;
		}
		
		#endregion
		
		#region UI
		
		protected override Control CreateMainPanel()
		{
			browser = new ImageBrowser() { Dock = DockStyle.Fill };
			// Each navigation writes the new path to settings, and ApplySettings navigates back to
			// it.
			browser.PathChanged += (s, e) => PathChanged();
			// Selection changes refresh the enabled state, because the capture commands need at
			// least one selected item.
			browser.SelectionChanged += (s, e) => UpdateInterface();
			browser.Filter = ImageFilter;
			
			return browser;
		}
		
		/// <summary>
		/// Folders and non-file-system items always pass so the user can keep navigating, and only
		/// files are checked. For example, a file "b.PNG" gives ".png" and is shown only if that is
		/// listed. A null extension becomes "" through the ?? fallback.
		/// </summary>
		static bool ImageFilter(ShellItem item)
		{
			if (item.IsFileSystem && !item.IsFolder)
			{
				var ext = (Path.GetExtension(item.FileSystemPath) ?? "").ToLowerInvariant();
				
				return imageExtensions.Contains(ext);
			}
			
			return true;
		}
		
		protected override void BuildMainMenu()
		{
			// Builds menuItems first, then adds their tool strip items to the form's menu in list
			// order.
			CreateMainMenuItems();
			
			mainForm.MainMenu.Items.AddRange(
				menuItems
					.Select(x => x.GetToolStripItem())
					.ToArray());
		}
		
		private void CreateMainMenuItems()
		{
			var fileMenu = new MenuItemAdapter(Resources.Main_MenuFile);

			// Items are assigned to fields inline so UpdateInterface can enable or disable them.
			// Items not kept in a field keep their default state.
			fileMenu.Items.Add(miOptions =
				new MenuItemAdapter(Resources.Main_MenuOptions, null, OnOptionsClick) { ShortcutKeys = Keys.Alt | Keys.O });

			fileMenu.Items.Add(miProcessingSettings =
			                   new MenuItemAdapter(Resources.Main_MenuProcessingSettings, null, (s, e) => ShowProcessingSettings()));
			
			fileMenu.Items.Add(new MenuItemSeparator());

			fileMenu.Items.Add(new MenuItemAdapter(Resources.Main_MenuExit, null, OnExitClick) { ShortcutKeys = Keys.Alt | Keys.X });

			
			
			var captureMenu = new MenuItemAdapter(Resources.Main_Capture);

			captureMenu.Items.Add(miCaptureToTwain = 
			                      new MenuItemAdapter(Resources.Main_CaptureToTwain, null, (s, e) => CaptureToTwain()) { ShortcutKeys = Keys.F4 });
			captureMenu.Items.Add(miCaptureToFile =
			                      new MenuItemAdapter(Resources.Main_CaptureToFile, null, (s, e) => CaptureToFile()) { ShortcutKeys = Keys.F5 });
			captureMenu.Items.Add(miCaptureToClipboard =
			                      new MenuItemAdapter(Resources.Main_CaptureToClipboard, null, (s, e) => CaptureToClipboard()) { ShortcutKeys = Keys.F6 });

			// Right alignment places the admin menu, the separator and the help menu on the right
			// of the menu strip.
			var adminMenu = new MenuItemAdapter(Resources.Main_MenuAdmin) { Alignment = ToolStripItemAlignment.Right };

			adminMenu.Items.Add(miAdminLockSettings =
			                    new MenuItemAdapter(Resources.Main_BlockParameters, null, (s, e) => ToggleLockedMode()));
			adminMenu.Items.Add(miLockOnExit =
			                    new MenuItemAdapter(Resources.Main_BlockOnExit, null, (s, e) => ToggleBlockOnExit()));
			adminMenu.Items.Add(miAdminPassword =
			                    new MenuItemAdapter(Resources.Main_Password, Resources.AdminPasswordImage, (s, e) => ChangePassword()));
			adminMenu.Items.Add(new MenuItemSeparator());
			
			adminMenu.Items.Add(miUpdateProfile =
			                    new MenuItemAdapter(Resources.Main_MenuUpdateProfile, null, (s, e) => UpdateProfile()));
			adminMenu.Items.Add(miNewProfile =
			                    new MenuItemAdapter(Resources.Main_MenuNewProfile, null, (s, e) => NewProfile()));
			adminMenu.Items.Add(miProfileManager =
			                    new MenuItemAdapter(Resources.ProfileManager, null, (s, e) => ShowProfileManager()));
			
			var helpMenu = new MenuItemAdapter(Resources.HelpImage)
			{
				ContextMenuText = Resources.Main_Help,
				Alignment = ToolStripItemAlignment.Right,
				ImageAlign = ContentAlignment.MiddleCenter,
				TextImageRelation = TextImageRelation.TextBeforeImage
			};

			helpMenu.Items.Add(new MenuItemAdapter(Resources.Main_Help, null, (s, e) => HelpServiceFactory().ShowHelpContent()) { ShortcutKeys = Keys.F1 });
			helpMenu.Items.Add(new MenuItemAdapter(Resources.Main_SendErrorReport, null, (s, e) => HelpServiceFactory().SendErrorReport()));
			helpMenu.Items.Add(new MenuItemSeparator());
			helpMenu.Items.Add(new MenuItemAdapter(Resources.Main_CheckForUpdates, null, (s, e) => UpdaterServiceFactory().CheckUpdate(false)));
			helpMenu.Items.Add(new MenuItemAdapter(Resources.Main_About, null, (s, e) => AboutServiceFactory().Show()));

			menuItems = new List<MenuItemAdapter>()
			{
				fileMenu,
				captureMenu,
				adminMenu,
				new MenuItemSeparator()
				{
					Alignment = ToolStripItemAlignment.Right
				},
				helpMenu
			};
		}
		
		protected override List<ButtonInfo> GetButtons()
		{
			// Each init callback stores its button in a field that UpdateInterface uses. Most
			// callbacks also bind Visible to a user setting, so hiding a button repositions the
			// panel, and for capture buttons it also adjusts their text.
			return new List<ButtonInfo>()
			{
				new ButtonInfo(Resources.Main_CaptureToTwain, 
				               (s, e) => CaptureToTwain(),
				               button =>
				               {
				               		btnCaptureToTwain = button;
				               		btnCaptureToTwain.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCaptureToTwainButton);
				               		btnCaptureToTwain.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
				               		btnCaptureToTwain.VisibleChanged += (s, e) => FixCaptureButtonsText();
				               }),
				new ButtonInfo(Resources.Main_CaptureToFile, 
				               (s, e) => CaptureToFile(),
				               button =>
				               {
				               		btnCaptureToFile = button;
				               		btnCaptureToFile.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCaptureToFileButton);
				               		btnCaptureToFile.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
				               		btnCaptureToFile.VisibleChanged += (s, e) => FixCaptureButtonsText();
				               }),
				new ButtonInfo(Resources.Main_CaptureToClipboard, 
				               (s, e) => CaptureToClipboard(),
				               button =>
				               {
				               		btnCaptureToClipboard = button;
				               		btnCaptureToClipboard.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCaptureToClipboardButton);
				               		btnCaptureToClipboard.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
				               		btnCaptureToClipboard.VisibleChanged += (s, e) => FixCaptureButtonsText();
				               }),
				new ButtonInfo(Resources.Main_ProcessingSettings, 
				               (s, e) => ShowProcessingSettings(), 
				               button => btnProcessingSettings = button),
				new ButtonInfo(Resources.Main_Profile, 
				               (s, e) => ShowSelectProfileMenu(),
				               button =>
				               {
				               		btnSelectProfile = button;
				               		btnSelectProfile.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowProfileButton);
				               		btnSelectProfile.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
				               }),
				new ButtonInfo(Resources.Main_Close, 
				               (s, e) => CloseMainForm(),
				               button =>
				               {
				               		btnClose = button;
				               		btnClose.AddBinding(c => c.Visible, Settings.Default, ds => ds.ShowCloseButton);
				               		btnClose.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
				               })
			};
		}
		
		protected override void ApplySettings()
		{
			// Base settings are applied first, then the browser opens the last saved path.
			base.ApplySettings();
			
			browser.Navigate(Properties.Settings.Default.Path);
		}
		
		#endregion
		
		#region Methods
		
		#region Events
		
		public IFileSystemService FileSystemService
		{
			get; set;
		}
		
		protected override void Start()
		{
			// Delete notifications from the file system service are passed to the browser.
			FileSystemService.OnFileDelete += (s, e) => browser.ItemDeleting(e.Data);
			
			// Completion is moved to the UI scheduler because CapturingCompleted enables controls
			// and restarts the browser.
			CapturingService.Completed.ObserveOn(UIScheduler).Subscribe(CapturingCompleted);
		}
		
		protected override void OnOptionsClick(object sender, EventArgs e)
		{
			var options = OptionsServiceFactory();
			
			// The file options page is left out of this window's options dialog.
			options.ExcludePages(page => page is FileOptionsPage);
			options.Show();
		}
		
		protected override void CompactModeChanged()
		{
		}
		
		#endregion
		
		#region Others
		
		/// <summary>
		/// Capture passes enable as false. File and clipboard capture need enable plus a selection,
		/// Twain capture also needs IsTwainMode, and the other commands follow enable alone. For
		/// example, with enable true, two items selected and IsTwainMode false, file and clipboard
		/// are enabled and Twain is disabled.
		/// </summary>
		protected override void UpdateInterface(bool enable)
		{
			var processEnabled = enable && HasSelectedSources;
			
			btnCaptureToTwain.Enabled = miCaptureToTwain.Enabled = processEnabled && IsTwainMode;
			btnCaptureToFile.Enabled = miCaptureToFile.Enabled = processEnabled;
			btnCaptureToClipboard.Enabled = miCaptureToClipboard.Enabled = processEnabled;
			btnSelectProfile.Enabled = enable;
			btnProcessingSettings.Enabled = miProcessingSettings.Enabled = enable;
			
			miOptions.Enabled = enable;
		}
		
		protected bool HasSelectedSources
		{
			get { return browser.SelectedItems.Any(); }
		}
		
		private void PathChanged()
		{
			Properties.Settings.Default.Path = browser.Path;
		}
		
		protected override void CaptureImage(ICaptureDestination destination)
		{
			// This flag records whether the work was handed to CapturingService. Until then, the
			// finally block restores the interface on every early return or exception. After the
			// handoff, CapturingCompleted restores it.
			bool capturing = false;
			
			try
			{
				OnCaptureBefore();
				
				// Folders and items whose files no longer exist are dropped, because File.Exists
				// is false for both.
				var selectedFiles = browser.SelectedItems.Select(e => e.FileSystemPath).Where(File.Exists).ToArray();
				
				if (!ValidateParameters(selectedFiles))
				{
					return;
				}
				
				IFileTarget filetarget;
	
				if (destination is FileCaptureDestination)
				{	
					// browser.Path is treated as a URI; LocalPath keeps its unescaped path part and
					// GetFullPath turns it into a local directory path for writing results next to
					// the sources.
					var path = Path.GetFullPath(new Uri(browser.Path).LocalPath);

					//Destination can be in folder, which was at source step.  
					var processedFilesDestination = 
						Properties.Settings.Default.PlaceInSource ? path : Properties.Settings.Default.Destination;
						
					// With PlaceInSource set, results go into the folder being browsed; otherwise
					// they go into the configured Destination, which ValidateParameters has
					// already checked.
					filetarget = new DirectoryFileTarget( processedFilesDestination );					
				}
				else if (destination is TwainCaptureDestination)
				{
					// Twain output takes a single file. More than one is rejected here, and an
					// empty selection has already been rejected by ValidateParameters.
					if (selectedFiles.Length > 1)
					{
						MessagingService.Exclamation("Please select exactly one image.");
						return;
					}
					filetarget = new TwainFileTarget();
				}
				else
				{
					// Destinations other than file and Twain, such as the clipboard, are stopped
					// here, and the finally block restores the interface.
					MessagingService.Error("Capturing to clipboard isn't supported yet.");
					return;
				}
				
				capturing = true;
				CapturingService.Capture(selectedFiles, filetarget);
			}
			finally
			{
				if (!capturing)
				{
					OnCaptureAfter();
				}
			}
		}
		
		/// <summary>
		/// Runs on the UI scheduler for each completion and restores the interface.
		/// </summary>
		private void CapturingCompleted(bool success)
		{
			OnCaptureAfter();
		}
		
		protected override void OnCaptureBefore()
		{
			// Publishes the capturing state before disabling the interface. OnCaptureAfter undoes
			// these steps in reverse order.
			isCapturing.OnNext(true);
			
			UpdateInterface(false);
			browser.Stop();
		}
		
		protected override void OnCaptureAfter()
		{
			browser.Start();
			
			UpdateInterface(true);
			isCapturing.OnNext(false);
		}
		
		/// <summary>
		/// The checks run in a fixed order: the destination folder only when PlaceInSource is off,
		/// the unprocessed folder only when MoveUnprocessed is on, then an empty file list. Each
		/// failure shows one message and returns false. For example, with PlaceInSource on,
		/// MoveUnprocessed off and zero files, only NothingToProcess is shown.
		/// </summary>
		private bool ValidateParameters(string[] files)
		{
			var settings = Properties.Settings.Default;
			
			if (!settings.PlaceInSource)
			{
				// An empty Destination fails before Directory.Exists is called.
				if (settings.Destination.Length == 0 || !System.IO.Directory.Exists(settings.Destination))
				{
					MessagingService.Exclamation(Properties.Resources.DestinationNotFound);
					return false;
				}
			}
			
			if (settings.MoveUnprocessed)
			{
				if (settings.DestinationUnprocessed.Length == 0 || !System.IO.Directory.Exists(settings.DestinationUnprocessed))
				{
					MessagingService.Exclamation(Properties.Resources.UnprocessedDestinationNotFound);
					return false;
				}
			}
			
			if (files.Length == 0)
			{
				MessagingService.Info(Properties.Resources.NothingToProcess);
				return false;
			}
			
			return true;
		}
		
		#endregion
		
		#endregion
	}
}
