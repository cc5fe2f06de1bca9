/*
 * Static helpers for a Windows desktop process: cleaning file and database names, setting the
 * culture, querying windows and monitor DPI through user32 and Shcore, keeping the system awake,
 * checking for a single instance, finding MAC addresses in the arp table, hashing files and
 * reading build times. The methods do not depend on each other, apart from small reuse such as the
 * database-name helper calling the filename helper. The only shared mutable state is the
 * sleep-prevention flag; the en-US culture field is a shared instance. Several helpers catch every
 * exception and return a fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;

namespace evdaro.Assorted
{
	public static class Environment
	{
		/// <summary>
		/// Values are passed straight to GetDpiForMonitor as its monitor DPI type, so their order
		/// must not change.
		/// </summary>
		public enum DpiType
		{
			Effective = 0,
			Angular = 1,
			Raw = 2,
		}

		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll", SetLastError = true)]
		private extern static int GetWindowThreadProcessId(IntPtr hWnd,
		   out int lpdwProcessId);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// Power-request flags for SetThreadExecutionState. ES_DISPLAY_REQUIRED as defined here
		/// already includes the ES_CONTINUOUS bit.
		/// </summary>
		public const uint ES_CONTINUOUS = 0x80000000;
		public const uint ES_SYSTEM_REQUIRED = 0x00000001;
		public const uint ES_DISPLAY_REQUIRED = 0x80000002;

		private const int GWL_STYLE = -16;
		private const int WS_SYSMENU = 0x00080000;
		private const int HRESULT_SOk = 0;
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private const int MONITOR_DEFAULTTONEAREST = 0x00000002;

		[DllImport("User32.dll")]
		static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

		[DllImport("Shcore.dll")]
		static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern uint SetThreadExecutionState(uint esFlags);

		/// <summary>
		/// Reports the bitness of the running process, not the operating system: a 32-bit process
		/// on 64-bit Windows gives false.
		/// </summary>
		public static bool IsX64 => IntPtr.Size == 8;

		/// <summary>
		/// Trims the input and replaces every character that Path.GetInvalidFileNameChars lists.
		/// Null or whitespace input falls back to defaultIfEmpty, which is cleaned again with the
		/// default replacement character. For example, " a:b " becomes "a_b".
		/// </summary>
		public static string GetSafeFilename(string str, string defaultIfEmpty = "noname", char replaceChar = '_')
		{
			if (string.IsNullOrWhiteSpace(str))
				return GetSafeFilename(defaultIfEmpty);

			str = str.Trim();
			var chars = Path.GetInvalidFileNameChars();
			for (int i = 0; i < chars.Length; i++)
			{
				var c = chars[i];
				str = str.Replace(c, replaceChar);
			}

			return str;
		}

		/// <summary>
		/// Extension-method form of GetSafeFilename with the same steps; its empty-input fallback
		/// goes through GetSafeFilename.
		/// </summary>
		public static string ToSafeFilename(this string str, string defaultIfEmpty = "noname", char replaceChar = '_')
		{
			if (string.IsNullOrWhiteSpace(str))
				return GetSafeFilename(defaultIfEmpty);

			str = str.Trim();
			var chars = Path.GetInvalidFileNameChars();
			for (int i = 0; i < chars.Length; i++)
			{
				var c = chars[i];
				str = str.Replace(c, replaceChar);
			}

			return str;
		}

		/// <summary>
		/// Builds on the filename cleaning, so the array is never empty: blank input becomes
		/// "nonamedb".
		/// </summary>
		public static string GetSaveStringForDatabaseName(string str)
		{
			var validName = GetSafeFilename(str, "nonamedb");

			var chars = validName.ToCharArray();
			char replaceChar = '_';

			for (int i = 0; i < chars.Length; i++)
			{
				// Any character above 127 (outside ASCII) becomes '_'. For example, "Über" becomes
				// "_ber".
				if (chars[i] > 127)
				{
					chars[i] = replaceChar;
				}
			}
			// A trailing underscore is swapped for 'A', so "data/" becomes "data_" and then
			// "dataA".
			if (chars[chars.Length - 1] == replaceChar)
				chars[chars.Length - 1] = 'A';

			return new string(chars);
		}

		/// <summary>
		/// Assembly-resolve handler: a name containing any listed fragment (case-insensitive) is
		/// answered with the entry executable's assembly and logged. Any other name returns null,
		/// leaving resolution to the runtime.
		/// </summary>
		public static Assembly AssemblyResolveForObfuscation(object sender, System.ResolveEventArgs args)
		{
			if (args.Name.ToLower().Contains("_mootools_"))   // hack to defuse the ridiculously named resolution request. Do this first to avoid Logging.DefaultLogging loop lock problem (Log -> Activator.CreateInstance -> AssemblyResolveForObfuscation -> Logging.DefaultLogging -> loop lock -> infinite)
				return null;
			var onRequiredExternal = args.Name.ToLower().Contains("form3rdparty");
			if (args.Name.ToLower().Contains("evdaro.registration"))
				onRequiredExternal = true;
			if (args.Name.ToLower().Contains("xpsharp.xdialog") ||
				args.Name.ToLower().Contains("syncfusion.") ||
				args.Name.ToLower().Contains("teerasej.") ||
				args.Name.ToLower().Contains("evdaro.")) // since both patterns are used parallel for loading manually resolved stuffs
				onRequiredExternal = true;
			if (args.Name.ToLower().Contains("ryan."))
				onRequiredExternal = true;

			Assembly exeAssembly = Assembly.GetEntryAssembly();
			if (onRequiredExternal == false)
				return null;
			Logging.Logging.DefaultLogging?.LogLine($"AssemblyResolve requested [{args.Name}] loaded from [{exeAssembly?.FullName ?? "<empty>"}]");
			return exeAssembly;
		}

		/// <summary>
		/// True only when the foreground window belongs to this process. If there is no foreground
		/// window, it returns false.
		/// </summary>
		public static bool IsAapplicationActive
		{
			get
			{
				var hwnd = GetForegroundWindow();

				if (hwnd == IntPtr.Zero)
					return false;
				var pid = Process.GetCurrentProcess().Id;
				GetWindowThreadProcessId(hwnd, out var activePid);

				return activePid == pid;
			}
		}

		/// <summary>
		/// Queries WMI for the baseboard serial number and hashes it with MD5. The key table allows
		/// more rows, each adding one line to the hashed text.
		/// </summary>
		public static string GetFingerprint()
		{
			string[,] keys = {
				{ "Win32_BaseBoard", "SerialNumber" }
			};
			string selectQuery = "SELECT {1} FROM {0}";

			string fingerPrint = null;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < keys.GetLength(0); i++)
			{
				ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(String.Format(selectQuery, keys[i, 0], keys[i, 1]));
				foreach (var res in searcher.Get())
				{
					// Only the first result counts. A null serial adds nothing and stops that key.
					fingerPrint = res[keys[i, 1]] as string;
					if (fingerPrint == null)
						break;
					sb.AppendLine(fingerPrint);
					break;
				}


			}

			var md5Crypto = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] encodedBytes = new ASCIIEncoding().GetBytes(sb.ToString());
			encodedBytes = md5Crypto.ComputeHash(encodedBytes);
			sb.Clear();
			for (int i = 0; i < encodedBytes.Length; i++)
			{
				// Groups the 16 hash bytes two at a time, giving eight uppercase groups of four
				// hex digits, for example "0A1B-2C3D-...".
				if (i > 0 && (i % 2) == 0)
				{
					sb.Append('-');
				}
				sb.AppendFormat("{0:X2}", encodedBytes[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// A non-empty locale becomes the default and current culture for this thread and for new
		/// threads, and that culture is returned. Without a locale, the current culture is kept and
		/// the method returns null.
		/// </summary>
		public static CultureInfo SetLanguage(string customLocale = null)
		{
			try
			{
				CultureInfo customCulture = null;

				if (!string.IsNullOrEmpty(customLocale))
				{
					var ci = new CultureInfo(customLocale);
					customCulture = ci;
					CultureInfo.DefaultThreadCurrentUICulture = ci;
					Thread.CurrentThread.CurrentCulture = ci;
					Thread.CurrentThread.CurrentUICulture = ci;
					CultureInfo.DefaultThreadCurrentCulture = customCulture;

					if (Logging.Logging.HasDefaultLogging)
						Logging.Logging.DefaultLogging?.Log($"Environment.SetLanguage: language set manually to custom locale {customLocale}");
				}


				// Makes WPF elements take their default Language from the current thread culture.
				// WPF allows this metadata override only once per type, so a second call throws
				// and ends up returning null.
				System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(
						typeof(System.Windows.FrameworkElement),
						new System.Windows.FrameworkPropertyMetadata(
								System.Windows.Markup.XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentCulture.IetfLanguageTag)));

				Logging.Logging.DefaultLogging?.Log($"Environment.SetLanguage: language set to {Thread.CurrentThread.CurrentCulture.Name}");

				return customCulture;
			}
			catch (Exception e)
			{
				// Invalid culture names and repeated overrides both end here silently.
				return null;
			}
		}

		/// <summary>
		/// Returns false instead of throwing when setting the clipboard fails, for example when the
		/// clipboard is busy.
		/// </summary>
		public static bool CopyToClipboard(string text)
		{
			try
			{
				System.Windows.Clipboard.SetText(text);
				return true;
			}
			catch (Exception e)
			{
				return false;
			}
		}

		/// <summary>
		/// Clears WS_SYSMENU, which removes the title-bar close button along with the system menu.
		/// The window handle must already exist; before the window is created, the helper returns a
		/// zero handle.
		/// </summary>
		public static void HideCloseButton(Window window)
		{
			var hwnd = new WindowInteropHelper(window).Handle;
			SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
		}

		public static void GetDpi(this System.Windows.Forms.Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
		{
			// Takes a point one pixel inside the screen's top-left corner, so the monitor lookup
			// picks that screen rather than a neighbouring one.
			var pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
			IntPtr hmonitor = MonitorFromPoint(pnt, MONITOR_DEFAULTTONEAREST);

			try
			{
				// Turns the HRESULT into exceptions: E_INVALIDARG becomes ArgumentException, and
				// any other failure becomes COMException.
				var hr = GetDpiForMonitor(hmonitor, dpiType, out dpiX, out dpiY).ToInt32();
				if (hr == E_INVALIDARG)
					throw new ArgumentException(nameof(dpiType));
				if (hr != HRESULT_SOk)
					throw new COMException(nameof(dpiType));
			}
			catch (DllNotFoundException)
			{
				//Win Vista or earlier
				dpiX = 96;
				dpiY = 96;
			}
		}


		/// <summary>
		/// Same lookup for a WPF point, whose coordinates are truncated to integers and then moved
		/// one pixel right and down.
		/// </summary>
		public static void GetDpi(System.Windows.Point pt, DpiType dpiType, out uint dpiX, out uint dpiY)
		{
			IntPtr hmonitor = MonitorFromPoint(new System.Drawing.Point((int)pt.X + 1, (int)pt.Y + 1), MONITOR_DEFAULTTONEAREST);

			try
			{
				var hr = GetDpiForMonitor(hmonitor, dpiType, out dpiX, out dpiY).ToInt32();
				if (hr == E_INVALIDARG)
					throw new ArgumentException("Unknown error. See https://msdn.microsoft.com/en-us/library/windows/desktop/dn280510.aspx for more information.");
				if (hr != HRESULT_SOk)
					throw new COMException("Unknown error. See https://msdn.microsoft.com/en-us/library/windows/desktop/dn280510.aspx for more information.");
			}
			catch (DllNotFoundException)
			{
				//Win Vista or earlier
				dpiX = 96;
				dpiY = 96;
			}
		}

		/// <summary>
		/// Ensures the exit handler below is registered only once, however often
		/// PreventSystemToSleep is called.
		/// </summary>
		private static bool mSomeoneProhibitsToSleep = false;

		public static void PreventSystemToSleep()
		{
			if (!mSomeoneProhibitsToSleep)
			{
				SetThreadExecutionState(ES_CONTINUOUS | ES_DISPLAY_REQUIRED | ES_SYSTEM_REQUIRED);

				// Register handler for exit events
				AppDomain.CurrentDomain.ProcessExit += (a, b) =>
				{
					// Passing ES_CONTINUOUS alone clears the display and system requirements when
					// the process exits.
					SetThreadExecutionState(ES_CONTINUOUS);
					mSomeoneProhibitsToSleep = false;
				};
				mSomeoneProhibitsToSleep = true;
			}
		}

		/// <summary>
		/// Shared invariant en-US culture for formatting that must not follow the user's locale.
		/// </summary>
		public static CultureInfo ciUs = new CultureInfo("en-US");

		[DllImport("shcore.dll")]
		static extern int SetProcessDpiAwareness(_Process_DPI_Awareness value);

		public enum _Process_DPI_Awareness
		{
			Process_DPI_Unaware = 0,
			Process_System_DPI_Aware = 1,
			Process_Per_Monitor_DPI_Aware = 2
		}

		/// <summary>
		/// Ignores both the returned HRESULT and any exception, such as a missing shcore.dll or an
		/// awareness level that is already set.
		/// </summary>
		public static void SetProcessDpiAwareSafe(_Process_DPI_Awareness value)
		{
			try
			{
				SetProcessDpiAwareness(value);
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Counts running processes named after the entry assembly's file. Two or more means
		/// another instance exists, and then the method returns false. Any exception during the
		/// check is treated as a single instance.
		/// </summary>
		public static bool CheckIsSingleInstance(bool exitIfIsNotSingleInstance = false)
		{
			var isNotFirstInstance = false;
			try
			{
				var procCount = Process.GetProcessesByName(
					   Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count();
				isNotFirstInstance = procCount > 1;

				if (isNotFirstInstance && exitIfIsNotSingleInstance)
				{
					var name = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
					// Shows the message box and exits with code 0 only when the caller asked for
					// it.
					System.Windows.Forms.MessageBox.Show(new System.Windows.Forms.NativeWindow(), $"There seems to be another instance of {name} active on this computer. Close this other instance first and then retry.", "Error");
					System.Environment.Exit(0);
				}
			}
			catch (Exception e)
			{
				isNotFirstInstance = false;
			}

			return !isNotFirstInstance;
		}

		/// <summary>
		/// Runs arp on every call and returns the uppercased MAC of the first entry whose IP text
		/// matches exactly, or null if none matches.
		/// </summary>
		public static string GetMacByIpAddress(string ip)
		{
			Predicate<MacIpPair> predicate = (a) => a.IpAddress == ip;
			var pairList = ExecuteArpCommand();
			var index = pairList.FindIndex(predicate);
			if (index >= 0)
				return pairList[index].MacAddress.ToUpper();

			return null;
		}

		private static List<MacIpPair> ExecuteArpCommand()
		{
			var pairList = new List<MacIpPair>();

			Process pProcess = new Process();
			pProcess.StartInfo.FileName = "arp";
			pProcess.StartInfo.Arguments = "-a ";
			pProcess.StartInfo.UseShellExecute = false;
			pProcess.StartInfo.RedirectStandardOutput = true;
			pProcess.StartInfo.CreateNoWindow = true;
			pProcess.Start();
			string strOutput = pProcess.StandardOutput.ReadToEnd();
			// Captures four groups of one to three digits with optional dots as the IP, then six
			// hex pairs with optional dashes as the MAC, ignoring case.
			string pattern = @"(?<ip>([0-9]{1,3}\.?){4})\s*(?<mac>([a-f0-9]{2}-?){6})";
			foreach (Match m in Regex.Matches(strOutput, pattern, RegexOptions.IgnoreCase))
			{
				pairList.Add(new MacIpPair()
				{
					MacAddress = m.Groups["mac"].Value,
					IpAddress = m.Groups["ip"].Value
				});
			}
			return pairList;
		}

		public struct MacIpPair
		{
			public string MacAddress;
			public string IpAddress;
		}


		/// <summary>
		/// Retrieves the System.DateTime of the last build of a Cor* executable or assembly.
		/// Seealso http://stackoverflow.com/questions/1600962/displaying-the-build-date
		/// </summary>
		public static System.DateTime GetLinkerTimestampUtc(this Assembly assembly)
		{
			return GetLinkerTimestampUtc(assembly.Location);
		}

		/// <summary>
		/// Retrieves the System.DateTime of the last build of a Cor* executable or assembly.
		/// Seealso http://stackoverflow.com/questions/1600962/displaying-the-build-date
		/// </summary>
		public static System.DateTime GetLinkerTimestampUtc(string filePath)
		{
			// Offset 60 of a PE file holds the position of the PE signature. The COFF timestamp
			// sits 8 bytes after it: the 4-byte signature, then 2-byte machine and 2-byte section
			// count. Both must fall within the first 2048 bytes read.
			const int c_PeHeaderOffset = 60;
			const int c_LinkerTimestampOffset = 8;

			byte[] bytes = new byte[2048];
			using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				file.Read(bytes, 0, bytes.Length);
			}
			int headerPos = BitConverter.ToInt32(bytes, c_PeHeaderOffset);
			// Seconds since the Unix epoch. For example, a header position of 128 reads the
			// timestamp at byte 136.
			int secondsSince1970 = BitConverter.ToInt32(bytes, headerPos + c_LinkerTimestampOffset);
			System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			return dt.AddSeconds(secondsSince1970);
		}

		/// <summary>
		/// Streams the file instead of loading it whole and returns the 16-byte MD5 digest.
		/// </summary>
		public static byte[] GetMd5Hash(string filename)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create())
			using (var stream = File.OpenRead(filename))
				return md5.ComputeHash(stream);
		}

		/// <summary>
		/// Formats two lowercase hex digits per byte with no separators, so {0x0A, 0xFF} becomes
		/// "0aff".
		/// </summary>
		public static string BytesToString(byte[] bytes)
		{
			string stringOfChecksumChars = "";
			foreach (byte c1 in bytes)
			{
				stringOfChecksumChars += c1.ToString("x2"); // "x" means hexadecimal, and "2" means to include left-side zero padding
			}
			return stringOfChecksumChars;
		}
	}
}
