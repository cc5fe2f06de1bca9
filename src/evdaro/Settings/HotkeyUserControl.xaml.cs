/*
 * Records a shortcut when the user presses it in the control. The key-down handler turns each
 * keystroke into an immutable Hotkey, stored in a dependency property that binds two-way by
 * default. Hotkey.ToString builds the display text; for example, Control|Shift with Key.S reads
 * "Ctrl + Shift + S".
 */
namespace evdaro.Settings
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	public class Hotkey
	{
		private readonly Key key;
		private readonly ModifierKeys modifiers;

		public Key Key => key;

		public ModifierKeys Modifiers => modifiers;

		public Hotkey(Key key, ModifierKeys modifiers)
		{
			this.key = key;
			this.modifiers = modifiers;
		}

		public override string ToString()
		{
			var hotkeyText = new System.Text.StringBuilder();

			if (Modifiers.HasFlag(ModifierKeys.Control)) hotkeyText.Append("Ctrl + ");
			if (Modifiers.HasFlag(ModifierKeys.Shift)) hotkeyText.Append("Shift + ");
			if (Modifiers.HasFlag(ModifierKeys.Alt)) hotkeyText.Append("Alt + ");
			if (Modifiers.HasFlag(ModifierKeys.Windows)) hotkeyText.Append("Win + ");
			hotkeyText.Append(Key);

			return hotkeyText.ToString();
		}
	}

	public partial class HotkeyUserControl : UserControl
	{
		public static readonly DependencyProperty HotkeyProperty = DependencyProperty.Register(
			nameof(Hotkey),
			typeof(Hotkey),
			typeof(HotkeyUserControl),
			new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public Hotkey Hotkey
		{
			get { return (Hotkey)GetValue(HotkeyProperty); }
			set { SetValue(HotkeyProperty, value); }
		}

		public HotkeyUserControl()
		{
			InitializeComponent();
		}

		private void HotkeyTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			// Every keystroke is marked handled, including the ones ignored below.
			e.Handled = true;

			// Modifiers come from the live keyboard state, not from the event.
			var modifierKeys = Keyboard.Modifiers;
			var key = e.Key;

			if (key == Key.System)
			{
				key = e.SystemKey;
			}

			// No modifier key --> remove hotkey
			if (modifierKeys == ModifierKeys.None && (key == Key.Delete || key == Key.Back || key == Key.Escape))
			{
				// Only a bare Delete, Backspace or Escape clears the hotkey. With a modifier, such
				// as Ctrl+Delete, the key is stored as a hotkey instead.
				Hotkey = null;
				return;
			}

			// Ignore modifier keys
			if (key == Key.LeftCtrl || key == Key.RightCtrl
				|| key == Key.LeftAlt || key == Key.RightAlt
				|| key == Key.LeftShift || key == Key.RightShift
				|| key == Key.LWin || key == Key.RWin
				|| key == Key.Clear || key == Key.OemClear
				|| key == Key.Apps)
			{
				// Pressing a modifier on its own leaves the current hotkey unchanged. The value
				// changes only when a non-modifier key arrives.
				return;
			}

			// Set hotkey
			Hotkey = new Hotkey(key, modifierKeys);
		}
	}
}
