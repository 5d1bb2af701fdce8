/*
 * Defines how services talk to the user, with a WinForms implementation that shows each message
 * box over one owner form, titled with the product name. Also here are a helper that shows a
 * control centred over its parent until disposed, and the format of the demo stamp.
 */
using System;
using System.Windows.Forms;
using Mars.Common;

namespace Mars.quariVia.Core.Services
{
    public interface IMessagingService : IService
    {
        void Info(string message);

        void Exclamation(string message);

        void Error(string message);

        bool QuestionDialog(string message);

        /// <summary>
        /// Returns true when the user chooses to go on.
        /// </summary>
        bool ErrorDialog(string message);
    }

    /// <summary>
    /// Message boxes over the owner window; each is shown on the owner's thread, whichever thread
    /// asks.
    /// </summary>
    public class MessagingService : IMessagingService
    {
        private readonly Form owner;

        public MessagingService(Form owner)
        {
            this.owner = owner;
        }

        public void Info(string message)
        {
            Show(message, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void Exclamation(string message)
        {
            Show(message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public void Error(string message)
        {
            Show(message, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public bool QuestionDialog(string message)
        {
            return Show(message, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// True only for OK; Cancel, or closing the box, gives false.
        /// </summary>
        public bool ErrorDialog(string message)
        {
            return Show(message, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.OK;
        }

        private DialogResult Show(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Func<DialogResult> show = () => MessageBox.Show(owner, message, AppInfo.ProductName, buttons, icon);
            // From another thread, Invoke runs the box on the owner's thread and blocks the caller
            // until it closes; the result comes back as object and is cast back.
            return owner.InvokeRequired ? (DialogResult)owner.Invoke(show) : show();
        }
    }

    public interface IBusyIndicatorService : IService
    {
        IDisposable Show(Control control);
    }

    public class BusyIndicatorService : IBusyIndicatorService
    {
        /// <summary>
        /// Shows the control centred over its parent; disposing the result hides it again.
        /// </summary>
        public IDisposable Show(Control control)
        {
            // The control must already have a parent; centring a 100x50 control in a 400x300
            // client area puts it at (150, 125).
            var parent = control.Parent.ClientSize;
            control.Location = new System.Drawing.Point((parent.Width - control.Width) / 2, (parent.Height - control.Height) / 2);
            control.Show();
            control.BringToFront();
            // Disposing calls Hide; Rx runs that action once, however often the result is
            // disposed.
            return System.Reactive.Disposables.Disposable.Create(control.Hide);
        }
    }

    public static class TxtRes
    {
        /// <summary>
        /// {0} takes the text put above a line reading DEMO.
        /// </summary>
        public const string DemoText = "{0}\nDEMO";
    }
}
