/*
 * Hosts a ProgressForm as a child of the owner window and drives it for the capture service. Show
 * passes the form to the busy indicator and keeps the token it returns, and Hide disposes that
 * token.
 */
using System;
using System.Windows.Forms;
using Mars.Common.Tools;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Services;
using Mars.quariVia.PhotoProcessor.Gui.Controls;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
	public class ProgressFormService : IProgressFormService
	{
		private readonly IBusyIndicatorService busyIndicator;

		private readonly ProgressForm form;

		/// <summary>
		/// Null until the first Show, so Hide must follow a Show.
		/// </summary>
		private IDisposable disposable;

	    public event EventHandler Canceled = (s, e) => {};

		public ProgressFormService(Form owner, IBusyIndicatorService busyIndicator)
		{
			this.busyIndicator = busyIndicator;

			// With TopLevel false, the form sits inside owner as a child control instead of being
			// its own window.
			form = new ProgressForm
				       {
				           TopLevel = false,
				           Parent = owner
				       };

			// Cancel clicks are forwarded as this service's Canceled event. The initial empty
			// handler means Invoke never meets null.
			form.btnCancel.Click += (s, e) => Canceled.Invoke(this, EventArgs.Empty);
		}

		public void Show()
		{
			disposable = busyIndicator.Show(form);
		}

		public void SetText(string text)
		{
			form.label1.Text = text;
		}

		public void SetProgress(int value)
		{
			// The value must lie within the bar's Minimum and Maximum, or the ProgressBar throws,
			// so SetProgressLimit has to come first.
			form.progressBar.Value = value;
		}

		public void SetProgressLimit(int value)
		{
			form.progressBar.Maximum = value;
		}

		public void Hide()
		{
			disposable.Dispose();
		}

	}
}
