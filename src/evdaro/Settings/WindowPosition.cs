namespace evdaro.Settings
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using evdaro.Wpf;

	/// <summary>
	/// Remembers the windows position and restores it.
	/// </summary>
	public class WindowPosition
	{
		/// <summary>
		/// Sets manual startup placement, which takes effect only if the window has not been shown
		/// yet.
		/// </summary>
		public WindowPosition(WindowPositionSettings settings, Window window)
		{
			Settings = settings;
			Window = window;
			window.WindowStartupLocation = WindowStartupLocation.Manual;
			window.Closed += new EventHandler(Window_Closed);

			// A zero-sized rectangle means no position has been saved yet.
			if (settings.Rectangle.Height > 0 && settings.Rectangle.Width > 0)
			{
				var screenBounds = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
				// The saved rectangle is clipped to the virtual screen. If less than 50 units of
				// it remain on a side, for example after a monitor is removed, the default
				// placement stays.
				screenBounds.Intersect(settings.Rectangle);
				if (screenBounds.Width > 50 && screenBounds.Height > 50)
				{
					window.Left = screenBounds.Left;
					window.Top = screenBounds.Top;
					window.Width = screenBounds.Width;
					window.Height = screenBounds.Height;
				}
			};
			// The window state is applied at load, or right away if the window is already loaded.
			if (window.IsLoaded)
			{
				ApplySettings();
			}
			else
			{
				window.Loaded += new RoutedEventHandler(Window_Loaded);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			ApplySettings();
		}

		private void ApplySettings()
		{
			if (Settings.PositionPersistanceEnabled)
			{
				Window.WindowState = Settings.State;
			}
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			Window.Closed -= new EventHandler(Window_Closed);
			Settings.State = Window.WindowState;
			// Bounds are saved only in the Normal state, so the last normal rectangle is kept
			// while the window is maximised or minimised.
			if (Settings.State == WindowState.Normal)
			{
				Settings.Rectangle = new Rect(Window.Left, Window.Top, Window.Width, Window.Height);
			}
		}

		private WindowPositionSettings Settings;
		private Window Window;
	}

	/// <summary>
	/// A class containing window position settings.
	/// <para>You can use this class inside your serialized settings
	/// to save the window position between runs.</para>
	/// <para>To restore window position, create instance of <see cref="WindowPosition"/>.</para>
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(evdaro.Settings.ExpandableConverter<WindowPositionSettings>))]
	public class WindowPositionSettings
	{
		/// <summary>
		/// Save window position between runs?
		/// </summary>
		public bool PositionPersistanceEnabled { set; get; }

		/// <summary>
		/// Last window rectangle, used by <see cref="WindowPosition"/>.
		/// </summary>
		public Rect Rectangle { set; get; }

		/// <summary>
		/// Gets or sets the last window state, used by <see cref="WindowPosition"/>.
		/// </summary>
		public WindowState State { set; get; }

		public WindowPositionSettings()
		{
			this.PositionPersistanceEnabled = true;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="WindowPositionSettings"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="WindowPositionSettings"/>.</returns>
		public override string ToString()
		{
			// Falls back to an empty string when the resource string is null.
			return (this.PositionPersistanceEnabled ? Strings.Enabled : Strings.Disabled) ?? "";
		}
	}
}
