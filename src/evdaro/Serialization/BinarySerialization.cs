/*
 * Writes an object graph to a file, or reads one back, through GraphSerializer. If a debugger is
 * attached, any failure is rethrown. Otherwise the message is shown in a message box and the
 * failure is swallowed.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace evdaro.Serialization {
	public static class BinarySerialization {
		public static void ToGraph(this object obj, string filename) {
			try {
				using (var fs = File.Create(filename))
					GraphSerializer.Serialize(obj, fs);
			} catch (Exception e) {
				if (System.Diagnostics.Debugger.IsAttached)
					throw e;
				else
					System.Windows.Forms.MessageBox.Show("Fehler beim Binärausgabe: " + e.Message);
			}
		}

		public static T FromGraph<T>(string filename) where T : class{
			try {
				using (var fs = File.OpenRead(filename))
					return GraphSerializer.Deserialize<T>(fs);
			} catch (Exception e) {
				if (System.Diagnostics.Debugger.IsAttached)
					throw e;
				else
					System.Windows.Forms.MessageBox.Show("Fehler beim Binäreinlesen" + e.Message);
			}
			// This is reached only after a swallowed failure, so callers must check for null.
			return null;
		}
	}
}
