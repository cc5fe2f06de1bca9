using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using evdaro.WindowLayout;
using evdaro.Competition;
using evdaro.Assorted;

namespace evdaro.Logging
{
	public class LogForm : DockContent
	{
		public LogForm()
		{}

		public LogForm(Logging log, string persistedFilename)
		{
			InitializeComponent();
			this.log = log;
			this.persistedFilename = persistedFilename;
		}

		private void LogForm_Load(object sender, EventArgs e)
		{
			// Persistierte Kommunikationsdaten einlesen (falls vorhanden)
			//
			try
			{
				// The previous session's lines are added oldest first, while live entries are
				// inserted on top. A missing or unreadable file is ignored.
				StreamReader sr = new StreamReader(persistedFilename);
				while (sr.Peek() > -1)
				{
					this.lstCom.Items.Add(sr.ReadLine());
				}
				sr.Close();
			}
			catch {}

			// persistent saving stream for this session
			//
			try
			{
				// Append mode keeps earlier sessions. AutoFlush is not set here, only after Clear.
				sw = new StreamWriter(persistedFilename, true);
			}
			catch
			{
				sw = null;
			}

			this.log.LogOccured += new EventHandler<LogEventArgs>(log_LogOccured);
		}

		private void log_LogOccured(object sender, LogEventArgs e)
		{
			// Derived forms filter categories by overriding IsExcludedCategory.
			if (IsExcludedCategory(e.Category) == true)
				return;

			string lineText = e.Timestamp.ToLongTimeString() + "  " + e.Text;
			if(e.Exception != null)
				lineText += " (" + e.Exception.Message + ")"; 
			this.lstCom.Items.Insert(0, lineText);
		
			// auch in die Datei speichern
			//
			if(sw != null)
				sw.WriteLine(lineText);
		}

		protected virtual bool IsExcludedCategory(string category)
		{
			return false;
		}

		private void tsbClear_Click(object sender, EventArgs e)
		{
			// Alle Einträge aus der Liste entfernen
			//
			this.lstCom.Items.Clear();

			// Alle Einträge in der Datei entfernen
			//
			if(sw != null)
			{
				sw.Close();

				// false truncates the file, so Clear empties both the list and the file.
				sw = new StreamWriter(persistedFilename, false);
				sw.AutoFlush = true;
			}
		}

		private void lstCom_DoubleClick(object sender, System.EventArgs e)
		{
			// look if entry is selected
			if(this.lstCom.SelectedItem == null)
				return;

			// else show Message
            Clipboard.SetText(this.lstCom.SelectedItem.ToString());
			MessageBox.Show(this.lstCom.SelectedItem.ToString());
		}

		private void LogForm_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(sw != null)
				sw.Close();

			// to signalize LogForm was closed
			sw = null;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private Logging log;
		private string persistedFilename;
		private StreamWriter sw;

		#region Designer code

		private System.Windows.Forms.ListBox lstCom;
		private System.Windows.Forms.ToolStripButton tsbClear;
		protected System.Windows.Forms.ToolStrip toolStrip1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogForm));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.lstCom = new System.Windows.Forms.ListBox();
			this.tsbClear = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbClear});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// lstCom
			// 
			resources.ApplyResources(this.lstCom, "lstCom");
			this.lstCom.FormattingEnabled = true;
			this.lstCom.Name = "lstCom";
			this.lstCom.DoubleClick += new System.EventHandler(this.lstCom_DoubleClick);
			// 
			// tsbClear
			// 
			this.tsbClear.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsbClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbClear, "tsbClear");
			this.tsbClear.Name = "tsbClear";
			this.tsbClear.Click += new System.EventHandler(this.tsbClear_Click);
			// 
			// LogForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lstCom);
			this.Controls.Add(this.toolStrip1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LogForm_Closing);
			this.Load += new System.EventHandler(this.LogForm_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}

	#region Debug Logging

	/// <summary>
	/// Small class that allows to log debug information to a file which might be added to the version or the ini folder of
	/// a specific customer.
	/// </summary>
	public static class DebugLog
    {
		static StreamWriter sw = null;

		/// <summary>
		/// log.txt is relative to the current working directory and is overwritten on each start.
		/// If opening fails, Write does nothing.
		/// </summary>
		static DebugLog()
		{
			try
			{
				sw = new StreamWriter("log.txt");
				sw.AutoFlush = true;
			}
			catch (Exception)
			{}
		}

		public static void Write(string msg)
		{
			try
			{
				var now = DateTime.Now;
				var dt = Competition.Clock.CurrentDateTime;

				string logMessage = String.Format("{0} ({1}) {2}", now, dt, msg);
				sw?.WriteLine(logMessage);
			}
			catch (Exception)
			{}
		}
	}

	#endregion

	/// <summary>
	/// Klasse zum leichten Logging von Ereignissen jeglicher Art:
	/// Debug, Fehler, Warnungen, ...
	/// </summary>
	public class Logging
	{
		/// <summary>
		/// Set lazily by the getter, or by the first Start that has a file name, whichever comes
		/// first.
		/// </summary>
		static Logging defaultLogging;
		public static bool HasDefaultLogging => (defaultLogging != null);

		public static Logging DefaultLogging
		{
			get
			{
				if (defaultLogging == null)
					defaultLogging = new Logging();
				return defaultLogging;
			}
			set
			{
				defaultLogging = value;
			}
		}

		public Logging() {}
		public Logging(string path, string logFilename, bool addCurrentDate = true) { Start(path, logFilename, addCurrentDate); }

		public Logging(ISynchronizeInvoke synchronizationObject, string path, string logFilename, bool addCurrentDate = true)
		{
			this.synchronizationObject = synchronizationObject;
			Start(path, logFilename, addCurrentDate);
		}

		public string Filename { get; private set; } = "";

		public void Start(string path, string logFilename, bool addCurrentDate = false)
		{
			// An empty name opens no file and does not claim DefaultLogging. Log calls then only
			// raise the event.
			if (String.IsNullOrEmpty(logFilename))
				return;

			// set default logfile if logfile not set yet
			// (if inconsistency between ini-File PDAInformation and LogFilenames than set explicityly after this call)
			if(defaultLogging == null)
				DefaultLogging = this;

			try
			{
				var t = System.DateTime.Now;
				var dt = Clock.CurrentDateTime;

				string filename = logFilename;
				if(addCurrentDate)
					filename = CurrentDateTimeAsFilenameStyle + "_" + filename;
				// ".log" is appended only when the name has no backslash, e.g. "race" with a date
				// becomes "<yyyyMMdd_HHmmss>_race.log".
				if (!logFilename.Contains(@"\"))
					filename = filename + ".log";

				Filename = Path.Combine(path, filename);

				// Append mode: a second Start on the same file adds to it.
				sw = new System.IO.StreamWriter(Filename, true);
				sw.AutoFlush = true;
				
				sw.WriteLine();
				LogLine(String.Format("== Logging started on {0} (System time), {1} (soll time). ==", t, dt));
                LogLine("Assembly Name: " + Assembly.GetEntryAssembly().FullName);
                LogLine("Assembly Version: " + Assembly.GetEntryAssembly().ImageRuntimeVersion);
				LogLine("IsX64: " + Assorted.Environment.IsX64.ToString());
				LogLine("Culture: " + System.Threading.Thread.CurrentThread.CurrentCulture.Name);
				LogLine("UI Culture: " + System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
				sw.WriteLine();
			}
			catch (Exception)
			{
				// Any failure leaves sw null. Logging then only raises events.
				sw = null;
			}
		}

		public void Close()
		{
			if (sw == null)
				return;

			var t = System.DateTime.Now;
			var dt = Clock.CurrentDateTime;

			sw.WriteLine();
			sw.WriteLine(String.Format("== Logging ended on {0} (System time), {1} (soll time). ==", t, dt));
			sw.WriteLine();
			sw.Flush();
			sw.Close();
			
			sw = null;
		}

		public void Restart()
		{
			if (sw != null)
			{
				Close();
			}

			// logging is restarted with autodatetime false necessarily, else new file would be defined
			Start(Path.GetDirectoryName(Filename), Path.GetFileNameWithoutExtension(Filename), false);
		}

		/// <summary>
		/// Local time, second resolution. Two dated starts in the same second share one file.
		/// </summary>
		public static string CurrentDateTimeAsFilenameStyle  => System.DateTime.Now.ToString("yyyyMMdd_HHmmss");

		#region Schnittstellen

		// ---------------------------------------------------------------------------------
		// BEGIN Schnittstellen

		/// <summary>
		/// Erzeugt eine Logging-Nachricht und leitet diese nach außen.
		/// </summary>
		/// <param name="type">Typ der Logging-Nachricht (Info, Warnung, Fehler, Debug)</param>
		/// <param name="text">Text</param>
		/// <param name="tag">optionales Tag-Objekt</param>
		/// <param name="showOnUi">Ereignis gfs. in der UI anzeigen</param>
		public void Log(LogTypes type,	string text, object tag = null, bool showOnUi = true)
		{
			OnLogOccured(type, "", text, null, tag, showOnUi);
		}

		public void Log(string text,		Exception ex, object tag = null, bool showOnUi = true)
		{
			OnLogOccured(LogTypes.Exception, "", text, ex, tag, showOnUi);
		}

		/// <summary>
		/// Erzeugt eine Logging-Nachricht und leitet diese nach außen.
		/// </summary>
		/// <param name="type">Typ der Logging-Nachricht (Info, Warnung, Fehler, Debug)</param>
		/// <param name="category">Kategorie der Logging-Nachricht, z.B. Serielle Schnittstelle, TCP/IP</param>
		/// <param name="text">Text</param>
		/// <param name="showOnUi">Ereignis gfs. in der UI anzeigen</param>
		public void Log(LogTypes type, string category,		string text, bool showOnUi = true)
		{
			OnLogOccured(type, category, text, null, null, showOnUi);
		}

		public void Log(string text, string category,		Exception ex, bool showOnUi = true)
		{
			OnLogOccured(LogTypes.Exception, category, text, ex, null, showOnUi);
		}

		/// <summary>
		/// Unlike the other overloads, this one defaults to not showing on the UI. The (object)
		/// cast selects the tag overload over the Exception one.
		/// </summary>
		public void Log(string txt, bool showOnUi = false)
		{
			Log(LogTypes.Information, txt, (object)null, showOnUi);
		}

		public void LogLine(String line)
		{
			var t = System.DateTime.Now;
			var dt = Clock.CurrentDateTime;

			// Unlike OnLogOccured, this write is not under the lock.
			if (sw != null)
				sw.WriteLine(String.Format("{0} ({1}) {2}", t, dt, line));
		}

		/// <summary>
		/// Event für das Behandeln (insbesondere Anzeigen) von Log-Nachrichten.
		/// </summary>
		public event EventHandler<LogEventArgs> LogOccured;

		public void OnLogOccured(LogTypes type, string category, string text, Exception ex, object tag = null, bool showOnUi = true)
		{
			// Both times are taken before the lock. The file line gets both, the event only the
			// Clock time.
			DateTime t = DateTime.Now;
			DateTime dt = Clock.CurrentDateTime;

			// 1. in Datei schreiben (zunächst INNERHALB der lock Section)
			//
			lock(syncobj)
			{
				if (sw != null)
				{
					sw.WriteLine(String.Format("{0} ({1}) {2}/{3}: {4}", t, dt, type, category, text));
					if (ex != null)
						LogException(sw, ex);
				}
			}

			// 2. LogOccured-Event aufrufen (AUSSERHALB der lock Section)
			//
			try
			{
				// Raised outside the lock, so a handler that invokes onto a UI thread which itself
				// logs cannot deadlock on syncobj.
				if (showOnUi)
					RaiseLogOccured();

				// a method of its own: where LogEventArgs cannot load (no WPF brushes, e.g. on Mono) only this call fails, into the catch below
				void RaiseLogOccured()
				{
					// A local copy, so an unsubscribe between the null check and the call cannot
					// leave a null delegate.
					var ev = LogOccured;
					if (ev != null)
					{
						LogEventArgs args = new LogEventArgs();
						args.Timestamp = dt;
						args.Type = type;
						args.Category = category;
						args.Text = text;
						args.Exception = ex;
						args.Tag = tag;

						// Invoke is synchronous: the logging thread waits until the UI thread has
						// run the handlers.
						if (synchronizationObject != null && synchronizationObject.InvokeRequired)
							synchronizationObject.Invoke(ev, new object[] { this, args });
						else
							ev(this, args);
					}
				}
			}
			catch (Exception)
			{}
		}

		private void LogException(StreamWriter sw, Exception ex, int level = 0)
		{
			// Nesting depth per inner exception: <0> for the outer exception, <1> for its inner
			// one, and so on.
			string levelStr = $"<{level}> ";

			sw.WriteLine($"{levelStr}{ex.Message}");
			sw.WriteLine($"{levelStr}{ex.StackTrace}");
			if (ex.InnerException != null)
				LogException(sw, ex.InnerException, ++level);
		}

		#endregion
		// -------------------------------------------------------------------------------------------------------------

		// -------------------------------------------------------------------------------------------------------------
		#region Member

		private StreamWriter sw;
		private ISynchronizeInvoke synchronizationObject;
		/// <summary>
		/// One lock per instance. Separate Logging objects writing to the same file are not
		/// serialised against each other.
		/// </summary>
		private object syncobj = new object();

		#endregion
		// -------------------------------------------------------------------------------------------------------------
	}
}
