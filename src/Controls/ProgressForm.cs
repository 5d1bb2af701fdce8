/*
 * A tool window with no control box, holding a progress bar, a text label and a Cancel button.
 * Layout and text come from the form's resources.
 */
using System.Windows.Forms;
using Mars.quariVia.Core.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Controls
{
	public class ProgressForm : Form
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Internal so that ProgressFormService can set the bar, the label and the button handler
		/// directly.
		/// </summary>
		internal ProgressBar progressBar;

		internal Label label1;

		internal Button btnCancel;

		public ProgressForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
			this.progressBar = new ProgressBar();
			this.label1 = new Label();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// ProgressForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
