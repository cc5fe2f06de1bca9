/*
 * Saves a settings object as XML and loads it back through XmlSerializer. When the file is missing
 * or cannot be read, it falls back to a new default instance. LoadFromFile records the file name
 * and any attribute overrides on the returned instance, and SaveToFile reuses those overrides so
 * the written XML keeps the same shape. Load failures are left in the static
 * ExceptionOnLoadFromFile, and old element names are mapped onto current properties during
 * loading.
 */
namespace evdaro.Settings {
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Windows;
	using System.Xml.Serialization;

	using evdaro.Wpf;
	using evdaro.Assorted;
	using Environment = System.Environment;
	using evdaro.Serialization;


	/// <summary>
	/// A class for simplified Input/Output of a class object into/from XML.
	/// </summary>
	[Serializable]
	public class XMLSettings : BaseSettings {

		/// <summary>
		/// This folder under the user's Documents directory is created on demand by
		/// LoadFromMyDocuments.
		/// </summary>
		protected static string pathUserDocs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "evdaro"); 

		/// <summary>
		/// The name of the settings file, where the settings have been loaded from/ are to be saved.
		/// </summary>
		[Browsable(false)]
		public string SettingsFilename { set; get; }

		XmlAttributeOverrides xmlAttributeOverrideWhenLoaded;
		public XMLSettings() {
			SettingsFilename = "";
		}

		public static T LoadFromMyDocuments<T>(string appName, string filename = null) where T : XMLSettings {
			// An explicit file that exists takes priority. Otherwise the name is built from
			// appName; for example, "Demo" gives settingsDemo.xml in that folder.
			if (!string.IsNullOrEmpty(filename) && File.Exists(filename)) {
				return LoadFromFile<T>(filename);
			}
			if (!Directory.Exists(pathUserDocs))
				Directory.CreateDirectory(pathUserDocs);

			return LoadFromFile<T>(Path.Combine(pathUserDocs, "settings"+appName+".xml"));
		}

		public void SaveToMyDocuments() {
			SaveToFile(SettingsFilename);
		}

		public void Save() {
			SaveToFile(SettingsFilename);
		}

		public void SaveToFile(string filename) {
			string backupcopy = "";
			try {
				// The copy is taken before StreamWriter truncates the file, so a failed
				// serialization still leaves the previous contents on disk.
				backupcopy = MakeBackup(filename);
			} catch (Exception e) {
			}

			StreamWriter tw = null;
			try {
				tw = new StreamWriter(filename);
				var xml = new XmlSerializer(GetType(), xmlAttributeOverrideWhenLoaded);
				xml.Serialize(tw, this);
				tw.Flush();
				tw.Close();
			} catch (Exception e) {
				tw?.Close();
				// Clearing the path keeps the backup after a failure, since the settings file
				// itself may now be partial.
				backupcopy = "";
				if (Debugger.IsAttached)
					throw e;
				else {
					System.Windows.Forms.MessageBox.Show("Error on serializing settings: \n" + e.ToCombinedString());
					try {
						// The error text is appended to the settings file itself.
						tw = new StreamWriter(filename, true);
						tw.WriteLine("Error serializing settings: " + e.ToCombinedString());
						tw.Close();
					} catch (Exception e3) {
					}
				}
			}
			// On success the backup is deleted, so backups remain only from failed saves and
			// failed loads.
			try {
				if (!string.IsNullOrEmpty(backupcopy))
					File.Delete(backupcopy);
			} catch (Exception e) {
			}
			
		}

		///<summary>
		///Loads the XML file, in case loading fails, some summary information is given and a 
		///default object instance is returned.
		///</summary>
		public static T LoadFromFile<T>(string filename, StartupEventArgs e = null, XmlAttributeOverrides or = null)
				where T : XMLSettings {
			// If the first command-line argument names an existing file, it overrides filename.
			// Quotes are stripped first.
			if (e?.Args.Length >= 1) {
				string settingsPath = e.Args[0].Replace("\"","");
				if (File.Exists(settingsPath)) {
					filename = settingsPath;
				}
			}
			T result;
			// Reset on each call, so it reflects only the most recent load.
			ExceptionOnLoadFromFile = null;
			StreamReader tr = null;
			try {
				if (File.Exists(filename)) {
					tr = new StreamReader(filename);
					var xml = new XmlSerializer(typeof(T), or);
					xml.UnknownElement += xml_UnknownElement;
					result = (T)xml.Deserialize(tr);
				} else {
					result = (T)Activator.CreateInstance(typeof(T));
				}
			} catch (Exception e2) {
				ExceptionOnLoadFromFile = e2;
				// The unreadable file is copied aside and defaults are returned. SettingsFilename
				// still points to the broken file, so the next save overwrites it.
				MakeBackup(filename);
				result = (T)Activator.CreateInstance(typeof(T));
			} finally {
				if (tr != null)
					tr.Close();
			}
			// Set after deserialization, so a path stored inside the XML is replaced by the real
			// one.
			result.SettingsFilename = filename;
			result.xmlAttributeOverrideWhenLoaded = or;
			return result;
		}

		private static void xml_UnknownElement(object sender, XmlElementEventArgs e) {
			// These names are written to same-named properties of the object's RenderManager. The
			// property type decides how the text is parsed: numbers use invariant culture, string
			// arrays split on Environment.NewLine, and any other type is deserialized from the
			// inner XML wrapped in a root named after the type.
			switch(e.Element.Name) {
				case "RenderScreenWidth":
				case "RenderScreenHeight":
				case "RenderScreensTop":
				case "RenderScreensLeft":
				case "RenderScreenIsTopMost":
				case "StartupLayoutFileName":
				case "BackgroundLayoutFilenames":
				case "WorkingDirectory":
				case "Brightness":
				case "BackgroundColor":
				case "ScaleLayouts":
				case "ScreensClientPort":
				case "TextClientPort":
				case "DisableHighDpiScaling":
					{
					var renderManager = e.ObjectBeingDeserialized.GetType().GetProperty("RenderManager").GetValue(e.ObjectBeingDeserialized);
					var raiProp = renderManager.GetType().GetProperty(e.Element.Name);
					object parsed = null;
					if (raiProp.PropertyType == typeof(string))
						parsed = e.Element.InnerText;
					else if (raiProp.PropertyType == typeof(int))
						parsed = Int32.Parse(e.Element.InnerText);
					else if (raiProp.PropertyType == typeof(decimal))
						parsed = decimal.Parse(e.Element.InnerText, CultureInfo.InvariantCulture);
					else if (raiProp.PropertyType == typeof(double))
						parsed = double.Parse(e.Element.InnerText, CultureInfo.InvariantCulture);
					else if (raiProp.PropertyType == typeof(float))
						parsed = float.Parse(e.Element.InnerText, CultureInfo.InvariantCulture);
					else if (raiProp.PropertyType == typeof(bool))
						parsed = bool.Parse(e.Element.InnerText);
					else if (raiProp.PropertyType == typeof(string[])) {
						parsed = e.Element.InnerText.Split(new[] { Environment.NewLine }, System.StringSplitOptions.None);
					} else {
						var layoutmodeSerializer = new XmlSerializer(raiProp.PropertyType);
						string raiPropXml = e.Element.InnerXml;
						raiPropXml = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><{0} xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">{1}</{0}>", raiProp.PropertyType.Name, raiPropXml);
						var sr = new StringReader(raiPropXml);
						parsed = layoutmodeSerializer.Deserialize(sr);
					}
					raiProp.SetValue(/*obj*/renderManager, parsed,
						BindingFlags.SetProperty, null,
						/*index*/ null,
						/*culture*/ null);
					}
					break;
			}
			// A number becomes a one-element array, so "13" gives {13). Any other text becomes its
			// character codes, so "ab" gives {97, 98}.
			if(e.Element.Name == "LineEnd") {
				var lineEndingsProperty = e.ObjectBeingDeserialized.GetType().GetProperty("LineEndings");
				if(lineEndingsProperty != null) {
					int[] newValue;
					if (int.TryParse(e.Element.InnerText, out int key)) {
						newValue = new int[] { key };
					} else {
						newValue = e.Element.InnerText.ToCharArray().Select(c => (int)c).ToArray();
					}

					lineEndingsProperty.SetValue(e.ObjectBeingDeserialized, newValue);
				}
			}
			if (e.Element.Name == "UseStreamSerialization") {
				// Stores 1 for true and 0 for false.
				e.ObjectBeingDeserialized.GetType().GetProperty("SerializationMode").SetValue(e.ObjectBeingDeserialized, Convert.ToInt32(bool.Parse(e.Element.InnerText)));
			}
		}

		private static string MakeBackup(string filename) {
			try {
				// Any failure, such as a missing source file or an existing copy with the same
				// name, yields an empty string instead of a path.
				string backupcopy = Path.Combine(filename + ".backup" + DateTime.Now.ToString("yyyyMMddHHmmss"));
				File.Copy(filename, backupcopy);
				return backupcopy;
			} catch (Exception e) {
				
			}
			return "";
		}

		[Browsable(false)]
		public string SettingsFilenameOnly {
			get {
				return Path.GetFileNameWithoutExtension(this.SettingsFilename);
			}
		}

		public static System.Exception ExceptionOnLoadFromFile = null;

    }
}
