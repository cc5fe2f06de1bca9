/*
 * Lets the user edit a list of communication settings in a dialog: a list box shows the entries
 * and a side editor control edits whichever entry is selected. The form works on its own list
 * built from the constructor's array, and the caller reads the result back through
 * GetCommunicationSettings. Selection changes go through EventHandlerChanged, which saves the
 * editor into the entry it was showing before loading the new one. Changes reported by the editor
 * go through ServerChanged, which rebuilds the list box with that handler detached.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using evdaro.Communication;

namespace evdaro.UserInterfaces
{
    public class CommunicationSettingsCollection : Form
    {
        #region Members
        /// <summary>
        /// A new List, so adding or removing entries leaves the caller's array untouched, though
        /// the entries themselves are the same objects.
        /// </summary>
        private List<CommunicationSettings> cs;

        /// <summary>
        /// Time of the previous Escape release; starting at MinValue means the first press never
        /// closes the form.
        /// </summary>
        private DateTime lastCall=DateTime.MinValue;
        #endregion

        #region Constructor
        public CommunicationSettingsCollection(CommunicationSettings[] settings)
        {
            InitializeComponents();

            cs = new List<CommunicationSettings>(settings);
        }
        #endregion

        #region Events
        private void CommunicationSettingsCollection_Load(object sender, EventArgs e)
        {
            RefreshListBox(false);
        }
        /// <summary>
        /// Retrieves the communication settings.
        /// </summary>
        public CommunicationSettings[] GetCommunicationSettings()
        {
            // Returns a fresh array, so later changes to the list do not alter what the caller
            // already holds.
            return cs.ToArray();
        }
        private void CommunicationSettingsCollection_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Two Escape releases less than a second apart close the form: a press at 0s and
                // another at 0.6s closes it, while one at 1.5s does not but restarts the window,
                // because lastCall is updated either way.
                if (DateTime.Now.Subtract(lastCall).TotalSeconds < 1)
                {
                    Close();
                }
                lastCall = DateTime.Now;
            }
        }
        /// <summary>
        /// Update ui.
        /// </summary>
        private void EventHandlerChanged(object sender, EventArgs e)
        {
            // Saves pending edits into the entry the editor currently shows before switching it to
            // the new selection; the editor starts disabled, so the first selection skips the
            // save.
            if (cssc.Enabled)
            {
                cssc.SaveCommunicationSettings();
            }
            // Passes null when nothing is selected, for example after an entry is removed.
            cssc.SetCommunicationSettings(serverListBox.SelectedItem as CommunicationSettings);

            dsmMinus.Enabled = (serverListBox.SelectedItem != null);
        }
        /// <summary>
        /// Removes the currently selected entry.
        /// </summary>
        private void dsmMinus_Click(object sender, EventArgs e)
        {
            RemoveSelectedItem();
        }
        private void RemoveSelectedItem()
        {
            #region CheckSelectedIndex
            if (serverListBox.SelectedIndex < 0)
                return;
            #endregion
            // List.Remove drops the first entry equal to the selected one. Any selection change
            // the rebuild causes reaches EventHandlerChanged, because false keeps that handler
            // attached.
            cs.Remove(serverListBox.SelectedItem as CommunicationSettings);

            RefreshListBox(false);
        }
        /// <summary>
        /// Refresh the list box. Optionally select the last items.
        /// </summary>
        private void RefreshListBox(bool selectLastItemInList)
        {
            // Remembered before Clear resets the selection; despite the parameter name, true
            // restores this same index rather than selecting the last item.
            int s = serverListBox.SelectedIndex;

            if (selectLastItemInList)
            {
                // Detached during the rebuild so that clearing and reselecting do not call
                // EventHandlerChanged, which would save and reload the editor while the editor is
                // itself reporting a change.
                serverListBox.SelectedIndexChanged -= EventHandlerChanged;
            }

            serverListBox.Items.Clear();
            // Re-adding the objects makes the list box redraw each entry's current text, which is
            // how an edited entry's new display appears.
            serverListBox.Items.AddRange(cs.ToArray());

            // The index is restored only if it still exists: s=2 with three items reselects the
            // third item, while s=-1 selects nothing.
            if (selectLastItemInList && s >=0 && s < serverListBox.Items.Count)
            {
                serverListBox.SelectedIndex = s;
            }

            if (selectLastItemInList)
            {
                serverListBox.SelectedIndexChanged += EventHandlerChanged;
            }
        }

        /// <summary>
        /// Creates a new entry.
        /// </summary>
        private void dsmPlus_Click(object sender, EventArgs e)
        {
            AddNewItem();
        }
        private void AddNewItem()
        {
            CommunicationSettings data = new CommunicationSettings();
            cs.Add(data);

            RefreshListBox(false);

            // Selecting the new entry raises SelectedIndexChanged, so the editor saves the
            // previous entry and then loads this one.
            serverListBox.SelectedItem = data;
        }
        /// <summary>
        /// A server was modified.
        /// Update list box and ui.
        /// </summary>
        private void ServerChanged()
        {
            // Runs when the editor reports a change; true keeps the current entry selected and
            // suppresses the selection handler during the rebuild.
            RefreshListBox(true);
        }
        
        /// <summary>
        /// Closes the dialog.
        /// </summary>
        private void saveChanges_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Standard designer disposal: the component container first, then the base form, which
            // also disposes its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Designer

        private IContainer components;
        private ListBox serverListBox;
        private CommunicationSettingsControl cssc;
        private Button button2;
        private Button dsmPlus;
        private Button dsmMinus;

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponents()
        {
            serverListBox = new ListBox();
            button2 = new Button();
            dsmMinus = new Button();
            dsmPlus = new Button();
            cssc = new CommunicationSettingsControl();
            // Layout is suspended while the child controls are configured and resumed once at the
            // end.
            SuspendLayout();
            // 
            // serverListBox
            // 
            serverListBox.FormattingEnabled = true;
            serverListBox.Location = new Point(8, 8);
            serverListBox.Name = "serverListBox";
            serverListBox.Size = new Size(256, 134);
            serverListBox.TabIndex = 0;
            serverListBox.SelectedIndexChanged += EventHandlerChanged;
            // 
            // button2
            // 
            button2.Location = new Point(440, 144);
            button2.Name = "button2";
            button2.Size = new Size(75, 23);
            button2.TabIndex = 3;
            button2.Text = "Close";
            button2.UseVisualStyleBackColor = true;
            button2.Click += saveChanges_Click;
            // 
            // dsmMinus
            // 
            dsmMinus.Enabled = false;
            dsmMinus.Image = Communication.Properties.Resources.Remove;
            dsmMinus.Location = new Point(40, 144);
            dsmMinus.Name = "dsmMinus";
            dsmMinus.Size = new Size(24, 24);
            dsmMinus.TabIndex = 5;
            dsmMinus.UseVisualStyleBackColor = true;
            dsmMinus.Click += dsmMinus_Click;
            // 
            // dsmPlus
            // 
            dsmPlus.Image = Communication.Properties.Resources.Add;
            dsmPlus.Location = new Point(8, 144);
            dsmPlus.Name = "dsmPlus";
            dsmPlus.Size = new Size(24, 24);
            dsmPlus.TabIndex = 4;
            dsmPlus.UseVisualStyleBackColor = true;
            dsmPlus.Click += dsmPlus_Click;
            // 
            // cssc
            // 
            cssc.Enabled = false;
            cssc.Location = new Point(272, 8);
            cssc.Name = "cssc";
            cssc.Size = new Size(246, 136);
            cssc.TabIndex = 1;
            cssc.PropertyChanged += ServerChanged;
            // 
            // CommunicationSettingsCollection
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(528, 175);
            Controls.Add(dsmMinus);
            Controls.Add(dsmPlus);
            Controls.Add(button2);
            Controls.Add(cssc);
            Controls.Add(serverListBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Lets the form see key releases before the focused child control does, so the
            // double-Escape check works whichever control has focus.
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CommunicationSettingsCollection";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Communication Settings";
            // Load fills the list box for the first time with the constructor's entries.
            Load += CommunicationSettingsCollection_Load;
            KeyUp += CommunicationSettingsCollection_KeyUp;
            ResumeLayout(false);
        }

        #endregion
    }
}
