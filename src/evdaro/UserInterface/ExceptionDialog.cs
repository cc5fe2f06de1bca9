/*
 * Shows an exception with its message, type name and a detail text from ToCombinedString, and lets
 * the user copy it, save a zip report, step to inner exceptions or break into an attached
 * debugger. The exception is held in a field that ShowException renders on load and again after
 * each step inward.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using evdaro.ExceptionHandling;
using evdaro.Assorted;
using System.Diagnostics;

namespace evdaro.UserInterface
{
	/// <summary>
	/// Summary description for ExceptionDialog.
	/// </summary>
	public class ExceptionDialog : System.Windows.Forms.Form
	{
		private string caption = "";
		private System.Exception ex;

        private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox tbMessage;
		private System.Windows.Forms.TextBox tbDetail;
		private System.Windows.Forms.Button btnCopy;
		private System.Windows.Forms.PictureBox pbExclam;
		private System.Windows.Forms.Button btnSendMail;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnGotoInner;
		private System.Windows.Forms.Button btnDebug;

		public ExceptionDialog(System.Exception ex)
		{
			InitializeComponent();
			this.ex = ex;
        }

		public ExceptionDialog(string caption, System.Exception ex)
		{
			InitializeComponent();
            this.ex = ex;
            // A null caption is stored as empty, and an empty caption keeps the window title from
            // the resources.
            this.caption = caption ?? "";
		}

		private void ExceptionDialog_Load(object sender, System.EventArgs e)
		{
			ShowException();
		}

		private void ShowException()
		{
			tbMessage.Text = ex.Message + "\r\n\r\n" + ex.GetType().Name + " captured.";
			tbDetail.Text = ex.ToCombinedString();
			if (caption != "")
				Text = caption;

			// Disabled once the innermost exception is shown, which stops a step to a null
			// exception.
			btnGotoInner.Enabled = (ex.InnerException != null);
			btnDebug.Enabled = Debugger.IsAttached;
		}


		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			// Copies both boxes separated by a blank line, then closes the dialog.
			Clipboard.SetText(tbMessage.Text + "\r\n\r\n" + tbDetail.Text);
			Close();
		}

		private void btnSendMail_Click(object sender, System.EventArgs e)
		{
			// Saves the report as a zip file and only tells the user its path; nothing is sent
			// from here.
			var zipFile = ExceptionHandler.CreateZipFromException(ex);
			MessageBox.Show(@"Problem report has been saved as " + zipFile +
				"\r\nPlease send this zip to the Timing Vendor Technology Team for analysis (support@timing-vendor.example).", "Error",
				MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Exits the message loop on the current thread and closes all its windows, not only
			// this dialog.
			System.Windows.Forms.Application.ExitThread();
		}

		private void btnGotoInner_Click(object sender, System.EventArgs e)
		{
			// Replaces the held exception, so the outer one can no longer be shown from this
			// dialog.
			ex = ex.InnerException;
			ShowException();
		}

		private void btnDebug_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Debugger.Break();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionDialog));
			this.tbMessage = new System.Windows.Forms.TextBox();
			this.tbDetail = new System.Windows.Forms.TextBox();
			this.btnCopy = new System.Windows.Forms.Button();
			this.btnSendMail = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnGotoInner = new System.Windows.Forms.Button();
			this.btnDebug = new System.Windows.Forms.Button();
			this.pbExclam = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbExclam)).BeginInit();
			this.SuspendLayout();
			// 
			// tbMessage
			// 
			resources.ApplyResources(this.tbMessage, "tbMessage");
			this.tbMessage.BackColor = System.Drawing.SystemColors.Control;
			this.tbMessage.Name = "tbMessage";
			// 
			// tbDetail
			// 
			resources.ApplyResources(this.tbDetail, "tbDetail");
			this.tbDetail.BackColor = System.Drawing.SystemColors.Control;
			this.tbDetail.Name = "tbDetail";
			// 
			// btnCopy
			// 
			resources.ApplyResources(this.btnCopy, "btnCopy");
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.UseVisualStyleBackColor = true;
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// btnSendMail
			// 
			resources.ApplyResources(this.btnSendMail, "btnSendMail");
			this.btnSendMail.Name = "btnSendMail";
			this.btnSendMail.UseVisualStyleBackColor = true;
			this.btnSendMail.Click += new System.EventHandler(this.btnSendMail_Click);
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnGotoInner
			// 
			resources.ApplyResources(this.btnGotoInner, "btnGotoInner");
			this.btnGotoInner.Name = "btnGotoInner";
			this.btnGotoInner.UseVisualStyleBackColor = true;
			this.btnGotoInner.Click += new System.EventHandler(this.btnGotoInner_Click);
			// 
			// btnDebug
			// 
			resources.ApplyResources(this.btnDebug, "btnDebug");
			this.btnDebug.Name = "btnDebug";
			this.btnDebug.UseVisualStyleBackColor = true;
			this.btnDebug.Click += new System.EventHandler(this.btnDebug_Click);
			// 
			// pbExclam
			// 
			this.pbExclam.Image = global::evdaro.Properties.Resources.dmz;
			resources.ApplyResources(this.pbExclam, "pbExclam");
			this.pbExclam.Name = "pbExclam";
			this.pbExclam.TabStop = false;
			// 
			// ExceptionDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnDebug);
			this.Controls.Add(this.btnGotoInner);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnSendMail);
			this.Controls.Add(this.pbExclam);
			this.Controls.Add(this.btnCopy);
			this.Controls.Add(this.tbDetail);
			this.Controls.Add(this.tbMessage);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExceptionDialog";
			this.Load += new System.EventHandler(this.ExceptionDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.pbExclam)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
