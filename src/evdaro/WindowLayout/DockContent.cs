using System.Windows.Forms;

namespace evdaro.WindowLayout
{
	/// <summary>
	/// The maker's window-layout base (DockPanelSuite's DockContent), in its plainest form: a Form.
	/// </summary>
	public class DockContent : Form
	{
	}
}
