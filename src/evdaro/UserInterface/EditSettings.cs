using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using evdaro.Communication;

namespace evdaro.UserInterface
{
    /// <summary>
    /// Edits one or several settings objects in place, in a PropertyGrid.
    /// </summary>
    public class EditSettings : Form
    {
        public EditSettings(CommunicationSettings settings)
            : this("", new[] { settings })
        {
        }

        public EditSettings(string title, CommunicationSettings settings)
            : this(title, new[] { settings })
        {
        }

        /// <summary>
        /// Each port of the set becomes one selected object.
        /// </summary>
        public EditSettings(string title, MultipleCommunicationSettings settings)
            : this(title, settings.Ports)
        {
        }

        /// <summary>
        /// With several objects the grid shows only properties they share, and an edit applies to
        /// all. Changes go straight into the objects; there is no cancel.
        /// </summary>
        public EditSettings(string title, IEnumerable<CommunicationSettings> settings)
        {
            Text = title;
            Width = 400;
            Height = 600;
            Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObjects = settings.Cast<object>().ToArray() });
        }
    }
}
