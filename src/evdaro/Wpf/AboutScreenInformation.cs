/*
 * Carries the values an about dialog needs; AboutDialog fills a null Assembly itself.
 */
using System.Reflection;

namespace evdaro.Wpf {
	public class AboutScreenInformation {
		public string ApplicationName { get; set; }
		public Assembly Assembly { get; set; }
		public string Mail { get; set; }
		public string Licenses {
			get;
			set;
		}
	}
}
