/*
 * Holds a keyboard shortcut for a named command in two forms: as text in KeyboardKeys, and as a
 * parsed WPF key plus modifier flags. Init builds the text from a key and its modifiers, and Parse
 * splits text back into the parsed fields. Setting either property directly does not update the
 * other form. Matches compares the parsed key with a key event and checks which modifiers are held
 * right now through Keyboard.IsKeyDown.
 */
namespace evdaro.Settings
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Input;
	using System.Xml.Serialization;

	/// <summary>
	/// A keyboard binding which represents a command
	/// </summary>
	public class CommandBinding : INotifyPropertyChanged
	{
		/// <summary>
		/// The command can either be a value of System.Windows.Input.ApplicationCommands or a custom command, implementing
		/// also the System.Windows.Input.ICommand interface.
		/// </summary>
		public string Command
		{
			get { return m_command; }
			set { m_command = value; }
		}

		/// <summary>
		/// The combination of keys which defines the keyboard shortcut, like "control + z" or "F7"
		/// </summary>
		public string KeyboardKeys
		{
			get { return m_keyboardKeys; }
			set
			{
				m_keyboardKeys = value;
				OnPropertyChanged(nameof(KeyboardKeys));
			}
		}

		public CommandBinding() { }

		public CommandBinding(object command, Key key)
		{
			Command = command.ToString();
			Init(ModifierKeys.None, key);
		}

		public CommandBinding(object command, ModifierKeys modifierKeys, Key key)
		{
			Command = command.ToString();
			Init(modifierKeys, key);
		}

		internal void Init(ModifierKeys modifiers, Key key)
		{
			ParsedModifierKeys = modifiers;
			ParsedKey = key;
			// Key.None is 0, so a binding without a key gets null text instead of a string of
			// modifiers alone.
			if (key != 0)
			{
				var elements = new List<string>();
				// Flags are taken in enum order (Alt, Control, Shift, Windows), not in the order
				// the caller combined them. For example, Control|Alt with Key.Z gives
				// "Alt+Control+Z". None is skipped because masking with 0 always matches.
				foreach (ModifierKeys mkey in Enum.GetValues(typeof(ModifierKeys)))
				{
					if (mkey != ModifierKeys.None && (modifiers & mkey) == mkey)
						elements.Add(mkey.ToString());
				}
				elements.Add(key.ToString());

				KeyboardKeys = string.Join("+", elements);
			}
			else
			{
				KeyboardKeys = null;
			}
		}

		public CommandBinding(object command)
		{
			Command = command.ToString();
			KeyboardKeys = null;
		}

		/// <summary>
		/// Do not use!
		/// </summary>
		[XmlIgnore]
		public Key ParsedKey
		{
			get { return m_parsedKey; }
			set { m_parsedKey = value; }
		}

		/// <summary>
		/// Do not use!
		/// </summary>
		[XmlIgnore]
		public ModifierKeys ParsedModifierKeys
		{
			get { return m_parsedModifierKeys; }
			set { m_parsedModifierKeys = value; }
		}

		public void Parse(string keyboardKeys)
		{
			KeyboardKeys = keyboardKeys;
			// The parsed values are reset first. Text with no recognised key therefore leaves
			// Key.None, and null text clears the binding.
			ParsedModifierKeys = ModifierKeys.None;
			ParsedKey = Key.None;
			if (KeyboardKeys != null)
			{
				// Accepts several separators, so "Control + Z", "Control-Z" and "Control,Z" all
				// give the same chunks. Each chunk is tried as a modifier name first, then as a
				// key, ignoring case. Unrecognised chunks are ignored, and a later key replaces an
				// earlier one.
				var chunks = KeyboardKeys.Split(new[] { "+", ",", " ", ";", "-" }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < chunks.Length; i++)
				{
					var chunk = chunks[i];
					ModifierKeys modifier;
					if (Enum.TryParse(chunk, true, out modifier))
					{
						ParsedModifierKeys |= modifier;
						continue;
					}
					Key key;
					if (Enum.TryParse(chunk, true, out key))
					{
						ParsedKey = key;
						continue;
					}
				}
			}
		}

		public override string ToString()
		{
			return KeyboardKeys;
		}

		/// <summary>
		/// Check if the event matches the binding
		/// </summary>
		/// <param name="keyboardEventArgs"></param>
		/// <returns></returns>
		internal bool Matches(KeyEventArgs keyboardEventArgs)
		{
			// While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so the
			// key is unwrapped before comparing.
			var localKey = keyboardEventArgs.Key;
			switch (localKey)
			{
				case Key.System: { localKey = keyboardEventArgs.SystemKey; break; }
			}
			var key = ParsedKey;
			if (key == localKey)
			{
				// Each required modifier may be held on either side of the keyboard. Extra
				// modifiers held beyond the required ones are not rejected.
				if ((ParsedModifierKeys & ModifierKeys.Control) == ModifierKeys.Control)
				{
					if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
						return false;
				}
				if ((ParsedModifierKeys & ModifierKeys.Shift) == ModifierKeys.Shift)
				{
					if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
						return false;
				}
				if ((ParsedModifierKeys & ModifierKeys.Alt) == ModifierKeys.Alt)
				{
					if (!Keyboard.IsKeyDown(Key.LeftAlt) && !Keyboard.IsKeyDown(Key.RightAlt))
						return false;
				}
				if ((ParsedModifierKeys & ModifierKeys.Windows) == ModifierKeys.Windows)
				{
					if (!Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.RWin))
						return false;
				}

				// Only a binding with no modifiers rejects a held Ctrl, Shift or Alt, so a plain
				// F7 binding does not fire on Ctrl+F7. A held Windows key is not checked here.
				if (ParsedModifierKeys == ModifierKeys.None)
				{
					if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)
						|| Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)
						|| Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
						return false;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Compares the key alone, ignoring modifiers and without unwrapping Key.System.
		/// </summary>
		public bool Matches(Key key)
		{
			return this.ParsedKey == key;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private string m_command;
		private string m_keyboardKeys;
		private Key m_parsedKey;
		private ModifierKeys m_parsedModifierKeys;
	}
}
