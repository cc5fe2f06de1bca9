/*
 * Picks an ISynchronizeInvoke for UI-thread calls: the caller's object first, else the WPF
 * dispatcher, else the first open Windows Forms form.
 */
using System.ComponentModel;
using evdaro.Wpf;
using System.Windows;


namespace evdaro.Assorted
{

	public class Threading
   {
		public static ISynchronizeInvoke GetUIObject(ISynchronizeInvoke uiObject = null)
		{
			if (uiObject != null)
			{
				return uiObject;
			}
			if (Application.Current != null)
			{
				// A WPF Dispatcher does not implement ISynchronizeInvoke, so it is wrapped.
				return new SynchronizeInvokeWrapper(Application.Current.Dispatcher);
			}
			if (System.Windows.Forms.Application.OpenForms.Count > 0)
			{
				return System.Windows.Forms.Application.OpenForms[0];
			}
			// Callers must handle null when no WPF application or form exists.
			return null;
		}
	}
}
