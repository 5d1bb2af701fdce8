/*
 * Drives the program's real main window for the tests. Window resets both settings stores, builds
 * the presenter through Program.CreatePresenter, and hands TestMessaging to the presenter and the
 * capturing service, so messages are recorded and questions are answered by a delegate. Tests act
 * through Find, Button and MenuItem, which search the live control and menu trees, and wait with
 * Pump, which runs the message loop until a condition holds. A dialog blocks the click that opens
 * it, so OnDialog or Type is called before that click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mars.quariVia.Core.Services;
using Mars.quariVia.PhotoProcessor.Gui;
using Mars.quariVia.PhotoProcessor.Gui.Services;
using Xunit;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;
using GuiSettings = Mars.quariVia.PhotoProcessor.Gui.Properties.Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoProcessor.Tests
{
    /// <summary>
    /// Answers as the user would: every question and error dialog with Answer, and records each
    /// message.
    /// </summary>
    public class TestMessaging : IMessagingService
    {
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Answers both QuestionDialog and ErrorDialog; the default says yes to everything.
        /// </summary>
        public Func<string, bool> Answer = _ => true;
        /// <summary>
        /// Thread of the latest Info call, checked against the test's own thread.
        /// </summary>
        public int InfoThread;

        public void Info(string message) { InfoThread = System.Threading.Thread.CurrentThread.ManagedThreadId; Add(message); }
        public void Exclamation(string message) { Add(message); }
        public void Error(string message) { Add(message); }
        public bool QuestionDialog(string message) { Add(message); return Answer(message); }
        public bool ErrorDialog(string message) { Add(message); return Answer(message); }

        private void Add(string message)
        {
            // The lock keeps calls arriving from several threads at once from corrupting the list.
            lock (Messages)
            {
                Messages.Add(message);
            }
        }
    }

    /// <summary>
    /// The program's window as Program joins it, shown over a folder of the test's own, with the
    /// settings back at their defaults and the program's files in a folder of the test.
    /// </summary>
    public class Window : IDisposable
    {
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pp-" + Guid.NewGuid())).FullName;
        public readonly TestMessaging Messaging = new TestMessaging();
        public readonly MainFormPresenter Presenter;
        /// <summary>
        /// Null until the batch reports its end, then its success flag; Run clears it before each
        /// click.
        /// </summary>
        public bool? Completed;

        static Window()
        {
            // Runs once before the first Window and gives XDG_DATA_HOME a fresh temporary folder,
            // apart from the user's own data.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pp-data-" + Guid.NewGuid())).FullName);
        }

        public Window(params string[] args)
        {
            // Reset before the presenter is made, so nothing saved by an earlier test carries
            // over.
            CoreSettings.Default.Reset();
            GuiSettings.Default.Reset();
            GuiSettings.Default.Path = Folder;
            Presenter = Program.CreatePresenter(args);
            Presenter.MessagingService = Messaging;
            ((CapturingService)Presenter.CapturingService).MessagingService = Messaging;
            Presenter.CapturingService.Completed.Subscribe(success => Completed = success);
            Form.Show();
            Pump(() => Browser.CurrentFolder != null);
        }

        public Form Form => Presenter.MainForm;

        public T Find<T>(Func<T, bool> match = null) where T : Control => All(Form).OfType<T>().First(match ?? (_ => true));

        public Mars.quariVia.PhotoProcessor.Gui.Browser.ImageBrowser Browser => Find<Mars.quariVia.PhotoProcessor.Gui.Browser.ImageBrowser>();

        public ListView List => Find<ListView>();

        /// <summary>
        /// Only visible buttons match, and First throws when none does.
        /// </summary>
        public Button Button(string text) => Find<Button>(b => b.Text == text && b.Visible);

        /// <summary>
        /// Depth first over every menu level; texts are compared with their ampersands, as in
        /// &amp;Options....
        /// </summary>
        public ToolStripMenuItem MenuItem(string text) => MenuItems(Form.MainMenuStrip.Items).First(i => i.Text == text);

        public string[] Rows => Enumerable.Range(0, List.VirtualListSize).Select(i => List.Items[i].Text).ToArray();

        /// <summary>
        /// An 80x60 image of one colour with spot at its top-left pixel: with a spot of another
        /// colour ImageProcessing crops it, and without one it reports no face. PNG is used only
        /// for names ending in .png, JPEG otherwise.
        /// </summary>
        public string Photo(string name, Color color, Color? spot = null)
        {
            var path = Path.Combine(Folder, name);
            using (var image = new Bitmap(80, 60))
            {
                using (var graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(color);
                }
                image.SetPixel(0, 0, spot ?? color);
                image.Save(path, name.EndsWith(".png") ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            return path;
        }

        public void Open(string folder = null)
        {
            Browser.Navigate(folder ?? Folder);
            Pump(() => true);
        }

        public void Select(params string[] names)
        {
            List.SelectedIndices.Clear();
            foreach (var index in names.Select(name => Array.IndexOf(Rows, name)))
            {
                List.SelectedIndices.Add(index);
            }
            Pump(() => true);
        }

        /// <summary>
        /// Clicks the button and waits for the batch it starts, if it starts one.
        /// </summary>
        public void Run(string button)
        {
            Completed = null;
            var before = Messaging.Messages.Count;
            Button(button).PerformClick();
            // Ends on the batch's Completed report, or on a new message while the progress form is
            // hidden, which covers a command refused before any batch; a question asked during a
            // batch doesn't end the wait.
            Pump(() => Completed != null || (Messaging.Messages.Count > before && !CoreBusy));
        }

        private bool CoreBusy => Find<Mars.quariVia.PhotoProcessor.Gui.Controls.ProgressForm>().Visible;

        /// <summary>
        /// Calls a control's protected On... method, as a key press or double-click does.
        /// </summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            // Finds the method by name among non-public instance methods and invokes it without
            // any real input event.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Acts on the next modal dialog once it is open.
        /// </summary>
        public static void OnDialog(Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread even inside ShowDialog's modal loop, so
            // it reaches the dialog while the opening click is still blocked; it polls every 100
            // ms and disposes itself after acting once.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                if (dialog != null)
                {
                    timer.Dispose();
                    act(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Types the text into the dialog and presses its OK.
        /// </summary>
        public static void Type(string text)
        {
            OnDialog(dialog =>
            {
                All(dialog).OfType<TextBox>().First().Text = text;
                ((Button)dialog.AcceptButton).PerformClick();
            });
        }

        public string LastMessage => Messaging.Messages.Last();

        public static void Pump(Func<bool> done)
        {
            // The loop runs at least once, so Pump(() => true) just processes pending events;
            // after 20 seconds the assertion fails with "timed out".
            var end = DateTime.Now.AddSeconds(20);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            while (!done() && DateTime.Now < end);
            Application.DoEvents();
            Assert.True(done(), "timed out");
        }

        public static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private static IEnumerable<ToolStripMenuItem> MenuItems(ToolStripItemCollection items) =>
            items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(MenuItems(i.DropDownItems)));

        public void Dispose()
        {
            // The Exit and Close tests close the form themselves, so Close is called only while
            // the form is still open.
            if (!Form.IsDisposed)
            {
                Form.Close();
            }
            Form.Dispose();
        }
    }
}
