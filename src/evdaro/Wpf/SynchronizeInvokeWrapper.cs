using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace evdaro.Wpf
{
	/// <summary>
	/// ISynchronizeInvoke over a WPF Dispatcher, so WinForms-style code can marshal onto the WPF UI thread
	/// </summary>
	public class SynchronizeInvokeWrapper : ISynchronizeInvoke
	{
		private readonly Dispatcher dispatcher;

		public SynchronizeInvokeWrapper(Dispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public bool InvokeRequired => !dispatcher.CheckAccess();

		public IAsyncResult BeginInvoke(Delegate method, object[] args) => dispatcher.BeginInvoke(method, args).Task;

		/// <summary>
		/// Blocks until the dispatched call has run. It expects the object returned by BeginInvoke
		/// above.
		/// </summary>
		public object EndInvoke(IAsyncResult result) => ((Task<object>)result).Result;

		public object Invoke(Delegate method, object[] args) => dispatcher.Invoke(method, args);
	}
}
