/*
 * Shows an about window whose header and title come from the application name, and whose version
 * line joins the version info with a build date derived from the assembly version. Escape closes
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using evdaro.UserInterface;

namespace evdaro.Wpf {
	/// <summary>
	/// Interaction logic for AboutDialog.xaml
	/// </summary>
	public partial class AboutDialog : Window {

		#region Variables

		AboutScreenInformation information;

		#endregion

		#region Constructor and Destructor

		public AboutDialog(string appName, string mail) : this(new AboutScreenInformation() { ApplicationName = appName, Mail = mail }) {
		}

		public AboutDialog(AboutScreenInformation info) {
			this.information = info;
			// Defaults to the calling method's assembly; its version drives the build date below.
			if (info.Assembly == null) info.Assembly = Assembly.GetCallingAssembly();
			InitializeComponent();
			this.PreviewKeyDown += AboutDialog_PreviewKeyDown;
		}

		void AboutDialog_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) this.Close();
		}

		#endregion

		#region Event Handlers

		void Window_Initialized(object sender, EventArgs e) {
			var version = AboutScreenDALDEMEX.GetDaldemexVersionInfo();
			var assemblyName = this.information.Assembly.GetName();

			// Build counts days and Revision counts two-second steps after the base date, e.g.
			// Build 3 and Revision 1800 give a moment three days and one hour later.
			var buildDate = new DateTime(2000, 01, 01).AddDays(assemblyName.Version.Build).AddSeconds(assemblyName.Version.Revision * 2);
			// One hour is added when that moment falls in the local zone's daylight-saving period.
			if (TimeZone.IsDaylightSavingTime(buildDate, TimeZone.CurrentTimeZone.GetDaylightChanges(buildDate.Year)))
				buildDate = buildDate.AddHours(1);

			version += " (" +
						buildDate.ToLongDateString()
						+ ")";

			VersionTextBlock.Text = "Version: " + version;

			HeaderTextBlock.Text = evdaro.Assorted.StringExtensions.Format(Strings.About, new object[] { information.ApplicationName });
			this.Title = HeaderTextBlock.Text;
		}

		#endregion


	}
}
