/*
 * Form that lists the registered ADO.NET providers in a read-only grid, filled on Load. If loading
 * fails it closes and shows the error, and Escape closes it.
 */
using System;
using System.Windows.Forms;

namespace evdaro.Database;
public class DatabaseProviders : Form
{
   private System.ComponentModel.IContainer components;
   private DataGridView dataGridView;
   public DatabaseProviders()
   {
      this.InitializeComponent();
   }
   private void DatabaseProviders_KeyUp(object sender, KeyEventArgs e)
   {
      // KeyPreview is set in InitializeComponent, so this fires even while the grid has focus.
      if (e.KeyCode == Keys.Escape)
         Close();
   }
   private void DatabaseProviders_Load(object sender, EventArgs e)
   {
      try
      {
         dataGridView.DataSource = System.Data.Common.DbProviderFactories.GetFactoryClasses();
      }
      catch (Exception ex)
      {
         Close();
         MessageBox.Show(gb.dic(47259) + ex.Message, gb.dic(48968), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
   }
   protected override void Dispose(bool disposing)
   {
      if (disposing)
      {
         if (this.components != null)
            this.components.Dispose();
      }
      base.Dispose(disposing);
   }
   private void InitializeComponent()
   {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseProviders));
      this.dataGridView = new DataGridView();
      ((System.ComponentModel.ISupportInitialize)this.dataGridView).BeginInit();
      SuspendLayout();
      this.dataGridView.AccessibleDescription = null;
      this.dataGridView.AccessibleName = null;
      resources.ApplyResources(dataGridView, gb.dic(48978));
      this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
      this.dataGridView.BackgroundImage = null;
      this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.Font = null;
      this.dataGridView.Name = gb.dic(48978);
      this.dataGridView.ReadOnly = true;
      this.dataGridView.AllowUserToAddRows = false; // no new-row line in the read-only grid (Mono's grid fails binding with it)
      AccessibleDescription = null;
      AccessibleName = null;
      resources.ApplyResources(this, gb.dic(48988));
      AutoScaleMode = AutoScaleMode.Font;
      BackgroundImage = null;
      Controls.Add(dataGridView);
      Font = null;
      Icon = null;
      KeyPreview = true;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = gb.dic(48934);
      KeyUp += new KeyEventHandler(DatabaseProviders_KeyUp);
      Load += new EventHandler(DatabaseProviders_Load);
      ((System.ComponentModel.ISupportInitialize)this.dataGridView).EndInit();
      ResumeLayout(false);
   }
}
