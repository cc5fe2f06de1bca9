/*
 * Shows an About dialog for an application whose name, assembly version, contact mail address and
 * optional license text are passed in. The main constructor fills the header title, the version
 * label from GetDaldemexVersionInfo and the mail link, then keeps the mail in a field for the link
 * handler. When no license text is given, the license caption and text box are hidden and the form
 * is shortened to fit. Link labels and the logo open a web page or a mail client through the
 * shell, and Close or Escape dismiss the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using evdaro.Assorted;
using evdaro.UserInterface;

namespace evdaro.UserInterface
{
	public class AboutScreenDALDEMEX : System.Windows.Forms.Form
	{
        /// <summary>
        /// Address used by the mail link handler; it comes from the constructor argument, not from
        /// the designer text of linkMail.
        /// </summary>
        private string mail;
		private System.ComponentModel.Container components =null;

		private System.Windows.Forms.LinkLabel linkMail;
		private System.Windows.Forms.LinkLabel linkCreate;
		private System.Windows.Forms.Label labelVersion;
		private FormHeader header;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private FormHeader headerPowered;
		private System.Windows.Forms.Label labelPoweredBy;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.TextBox editorLicenses;
        private System.Windows.Forms.Label caption;


        public AboutScreenDALDEMEX(string appName, System.Reflection.Assembly assembly, string mail, string licenses = "")
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            Font = SystemFonts.DefaultFont;

            header.Title = appName;
            var ver = GetDaldemexVersionInfo(assembly);
             labelVersion.Text = "Version: " + ver;
            linkMail.Text = mail;
            
            this.mail = mail;
			Text = "About " + appName;
           header.Font =  new Font("Tahoma", 18F, FontStyle.Bold);
            header.offsetY = 0;
            editorLicenses.Text = licenses;
            if (string.IsNullOrEmpty(licenses))
			{
				uint dpiX, dpiY;
				Assorted.Environment.GetDpi(Screen.FromRectangle(DisplayRectangle), Assorted.Environment.DpiType.Effective, out dpiX, out dpiY);
				// Shrinks the form to cut off the hidden license area, scaled by the horizontal
				// DPI only: at 144 dpi, 240 * 144 / 96 gives 360.
				this.Height = (int)(240 * dpiX / 96u);
                caption.Visible = false;
                editorLicenses.Visible = false;
			}

            
        }
        /// <summary>
        /// Reports the version of the assembly that calls this constructor, not of this library.
        /// </summary>
        public AboutScreenDALDEMEX(string appName, string mail, string licenses = ""):this(appName, Assembly.GetCallingAssembly(), mail, licenses)
		{
		}



		private void linkCreate_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("https://www.timing-vendor.example/");
		}

		private void linkMail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("mailto:" + mail);
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// KeyPreview is set in InitializeComponent, so Escape reaches this handler even while a
		/// child control has focus.
		/// </summary>
		private void AboutScreen_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				Close();
		}

		/// <summary>
		/// Wired to the Click of pictureBox1 in the bottom strip; pictureBox2 in the header has no
		/// click handler.
		/// </summary>
		private void pictureBox2_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("https://www.tool-maker.example");
		}


        /// <summary>
        /// A null argument falls back to the entry assembly; the four version parts are joined with
        /// dots, for example 2.1.0.15.
        /// </summary>
        public static String GetDaldemexVersionInfo(Assembly assembly = null)
        {
            AssemblyName assemblyName = (assembly ?? Assembly.GetEntryAssembly()).GetName();

            return assemblyName.Version.Major + "." + assemblyName.Version.Minor + "." + assemblyName.Version.Build + "." + assemblyName.Version.Revision;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutScreenDALDEMEX));
            this.linkMail = new System.Windows.Forms.LinkLabel();
            this.linkCreate = new System.Windows.Forms.LinkLabel();
            this.labelVersion = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.editorLicenses = new System.Windows.Forms.TextBox();
            this.caption = new System.Windows.Forms.Label();
            this.headerPowered = new FormHeader();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelPoweredBy = new System.Windows.Forms.Label();
            this.header = new FormHeader();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.headerPowered.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.header.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // linkMail
            // 
            this.linkMail.AutoSize = true;
            this.linkMail.Location = new System.Drawing.Point(160, 144);
            this.linkMail.Name = "linkMail";
            this.linkMail.Size = new System.Drawing.Size(142, 13);
            this.linkMail.TabIndex = 15;
            this.linkMail.TabStop = true;
            this.linkMail.Text = "support@timing-vendor.example";
            this.linkMail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMail_LinkClicked);
            // 
            // linkCreate
            // 
            this.linkCreate.AutoSize = true;
            this.linkCreate.Location = new System.Drawing.Point(24, 144);
            this.linkCreate.Name = "linkCreate";
            this.linkCreate.Size = new System.Drawing.Size(107, 13);
            this.linkCreate.TabIndex = 14;
            this.linkCreate.TabStop = true;
            this.linkCreate.Text = "www.timing-vendor.example";
            this.linkCreate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCreate_LinkClicked);
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(24, 112);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(272, 32);
            this.labelVersion.TabIndex = 13;
            this.labelVersion.Text = "Version";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
            this.buttonCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonCancel.Location = new System.Drawing.Point(408, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(120, 47);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Close";
            this.buttonCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // editorLicenses
            // 
            this.editorLicenses.BackColor = System.Drawing.SystemColors.Window;
            this.editorLicenses.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.editorLicenses.Location = new System.Drawing.Point(27, 202);
            this.editorLicenses.Multiline = true;
            this.editorLicenses.Name = "editorLicenses";
            this.editorLicenses.ReadOnly = true;
            this.editorLicenses.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.editorLicenses.Size = new System.Drawing.Size(498, 164);
            this.editorLicenses.TabIndex = 17;
            // 
            // caption
            // 
            this.caption.Location = new System.Drawing.Point(24, 184);
            this.caption.Name = "caption";
            this.caption.Size = new System.Drawing.Size(499, 15);
            this.caption.TabIndex = 18;
            this.caption.Text = "Bibliotheken:";
            // 
            // headerPowered
            // 
            this.headerPowered.BackColor = System.Drawing.Color.White;
            this.headerPowered.Controls.Add(this.pictureBox1);
            this.headerPowered.Controls.Add(this.labelPoweredBy);
            this.headerPowered.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.headerPowered.DockAtTop = false;
            this.headerPowered.FontTitle = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Italic);
            this.headerPowered.ForeColorTitle = System.Drawing.Color.Black;
            this.headerPowered.Icon = null;
            this.headerPowered.Image = null;
            this.headerPowered.Location = new System.Drawing.Point(0, 380);
            this.headerPowered.Name = "headerPowered";
            this.headerPowered.Size = new System.Drawing.Size(543, 35);
            this.headerPowered.TabIndex = 16;
            this.headerPowered.Title = "";
            this.headerPowered.Title2 = "";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Image = global::evdaro.Properties.Resources.dmw;
            this.pictureBox1.Location = new System.Drawing.Point(392, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(138, 28);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 19;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // labelPoweredBy
            // 
            this.labelPoweredBy.Font = new System.Drawing.Font("Consolas", 9F);
            this.labelPoweredBy.Location = new System.Drawing.Point(104, 6);
            this.labelPoweredBy.Name = "labelPoweredBy";
            this.labelPoweredBy.Size = new System.Drawing.Size(281, 18);
            this.labelPoweredBy.TabIndex = 18;
            this.labelPoweredBy.Text = "This Timing Vendor tool powered by ";
            this.labelPoweredBy.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // header
            // 
            this.header.BackColor = System.Drawing.Color.White;
            this.header.Controls.Add(this.pictureBox2);
            this.header.Dock = System.Windows.Forms.DockStyle.Top;
            this.header.DockAtTop = true;
            this.header.FontTitle = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Italic);
            this.header.ForeColorTitle = System.Drawing.Color.Black;
            this.header.Icon = null;
            this.header.Image = null;
            this.header.Location = new System.Drawing.Point(0, 0);
            this.header.Name = "header";
            this.header.Size = new System.Drawing.Size(543, 96);
            this.header.TabIndex = 12;
            this.header.Title = "Produktname";
            this.header.Title2 = "";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(405, 8);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(123, 77);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 16;
            this.pictureBox2.TabStop = false;
            // 
            // AboutScreenDALDEMEX
            // 
            this.AcceptButton = ((System.Windows.Forms.IButtonControl)(this.buttonCancel));
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(543, 415);
            this.ControlBox = false;
            this.Controls.Add(this.caption);
            this.Controls.Add(this.editorLicenses);
            this.Controls.Add(this.headerPowered);
            this.Controls.Add(this.linkMail);
            this.Controls.Add(this.linkCreate);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.header);
            this.Controls.Add(this.buttonCancel);
            this.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "AboutScreenDALDEMEX";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutScreen_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.AboutScreen_KeyUp);
            this.headerPowered.ResumeLayout(false);
            this.headerPowered.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void AboutScreen_Load(object sender, EventArgs e)
		{
		}
	}
}
