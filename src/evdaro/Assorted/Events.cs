using System.ComponentModel;

namespace evdaro.Assorted
{
	/// <summary>
	/// Util class to inform all subscribers in a thread safe/ standardized way
	/// </summary>
	public static class Events
	{
		/// <summary>
		/// A null ev means no subscribers, so raising does nothing.
		/// </summary>
		public static void OnEvent<T>(System.EventHandler<T> ev, object sender, T e)
			where T : System.EventArgs
		{
			var copy = ev;
			if (copy != null)
				copy.Invoke(sender, e);
		}

		/// <summary>
		/// With a null wrapper, or when already on the wrapper's thread, handlers run directly on
		/// the caller's thread; otherwise Invoke waits while they run on the wrapper's thread.
		/// </summary>
		public static void OnEvent<T>(System.EventHandler<T> ev, object sender, T e, ISynchronizeInvoke wrapper)
			where T : System.EventArgs
		{
			var copy = ev;
			if (copy != null)
				{
				if (wrapper == null || !wrapper.InvokeRequired)
					copy(sender, e);
				else
					{
					// Only ObjectDisposedException is caught, so the event is dropped silently
					// once the wrapper is disposed; other exceptions still reach the caller.
					try
					{
						wrapper.Invoke(copy, new object[] { sender, e });        //it may occur the wrapper gets disposed between IfInvokeRequired and Invoke.
					}
					catch (System.ObjectDisposedException) { /*and we'll have our exception controlled here.*/ }
				}
			}
		}

		public static void OnEvent(System.EventHandler ev, object sender, System.EventArgs e)
		{
			if (ev != null)
				ev(sender, e);
		}

		/// <summary>
		/// Lets events carry an argument that is not an EventArgs.
		/// </summary>
		public delegate void GenericEventHandler(object sender, object e);

		public static void OnEvent(System.EventHandler ev, object sender, System.EventArgs e, ISynchronizeInvoke wrapper)
		{
			var copy = ev;
			if (copy != null)
				{
				if (wrapper == null || !wrapper.InvokeRequired)
					ev(sender, e);
				else
				{
					try
					{
						wrapper.Invoke(ev, new object[] { sender, e });	//it may occur the wrapper gets disposed between IfInvokeRequired and Invoke.
					}
					catch (System.ObjectDisposedException) { /*and we'll have our exception controlled here.*/ }
				}
			}
		}

		public static void OnEvent(GenericEventHandler ev, object sender, object e)
		{
			if (ev != null)
				ev(sender, e);
		}

		public static void OnEvent(GenericEventHandler ev, object sender, object e, ISynchronizeInvoke wrapper)
		{
			var copy = ev;
			if (copy != null)
				{
				if (wrapper == null || !wrapper.InvokeRequired)
					ev(sender, e);
				else
				{
					try
					{
						wrapper.Invoke(ev, new object[] { sender, e });	//it may occur the wrapper gets disposed between IfInvokeRequired and Invoke.
					}
					catch (System.ObjectDisposedException) { /*and we'll have our exception controlled here.*/ }
				}
			}
		}
	}
}
