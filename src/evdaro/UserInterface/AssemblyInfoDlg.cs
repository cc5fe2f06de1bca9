/*
 * Lists the entry assembly and the assemblies it directly references in a details list view, one
 * row each with name, four-part version, file creation date and local path. Rows are added when
 * the form loads and are not refreshed while it stays open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace evdaro.UserInterface
{
	public class AssemblyInformation : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		internal System.Windows.Forms.ListView lvAssemblies;
		internal System.Windows.Forms.ColumnHeader chName;
		internal System.Windows.Forms.ColumnHeader chVersion;
		internal System.Windows.Forms.ColumnHeader chLoadDate;
		private System.Windows.Forms.ColumnHeader Path;

		public AssemblyInformation()
		{
			InitializeComponent();
		}

		private void AssemblyInformation_Load(object sender, System.EventArgs e)
		{
			Assembly asm = Assembly.GetEntryAssembly();
			ListReferencedAssemblies(asm.GetName());
			// Only direct references of the entry assembly are listed; references of those
			// assemblies are not followed.
			foreach (AssemblyName an in asm.GetReferencedAssemblies())
				ListReferencedAssemblies(an);
		}

		private void ListReferencedAssemblies(AssemblyName a)
		{
			ListViewItem lvi = new ListViewItem(a.Name);
			lvi.SubItems.Add(a.Version.Major + "." + a.Version.Minor + "." + a.Version.Build + "." +
				a.Version.Revision);
            
            string path = a.CodeBase;
            // Without a CodeBase the row keeps only the name and version columns, and the date and
            // path cells stay empty.
            if (path != null)
			{
				// The Uri turns a file URI into a local path, which is shown and whose file
				// supplies the creation date.
				Uri uri = new Uri(a.CodeBase);
				FileInfo fi = new FileInfo(uri.LocalPath);
				lvi.SubItems.Add(fi.CreationTime.ToLongDateString());
				lvi.SubItems.Add(uri.LocalPath);
			}
			lvAssemblies.Items.Add(lvi);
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
            this.lvAssemblies = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chVersion = new System.Windows.Forms.ColumnHeader();
            this.chLoadDate = new System.Windows.Forms.ColumnHeader();
            this.Path = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvAssemblies
            // 
            this.lvAssemblies.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chVersion,
            this.chLoadDate,
            this.Path});
            this.lvAssemblies.FullRowSelect = true;
            this.lvAssemblies.GridLines = true;
            this.lvAssemblies.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvAssemblies.LabelWrap = false;
            this.lvAssemblies.Location = new System.Drawing.Point(8, 8);
            this.lvAssemblies.MultiSelect = false;
            this.lvAssemblies.Name = "lvAssemblies";
            this.lvAssemblies.Size = new System.Drawing.Size(656, 312);
            this.lvAssemblies.TabIndex = 3;
            this.lvAssemblies.UseCompatibleStateImageBehavior = false;
            this.lvAssemblies.View = System.Windows.Forms.View.Details;
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 150;
            // 
            // chVersion
            // 
            this.chVersion.Text = "Version";
            this.chVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.chVersion.Width = 86;
            // 
            // chLoadDate
            // 
            this.chLoadDate.Text = "Creation Date";
            this.chLoadDate.Width = 201;
            // 
            // Path
            // 
            this.Path.Text = "Path";
            this.Path.Width = 200;
            // 
            // AssemblyInformation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(671, 323);
            this.Controls.Add(this.lvAssemblies);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AssemblyInformation";
            this.Text = "Assembly Information";
            this.Load += new System.EventHandler(this.AssemblyInformation_Load);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
