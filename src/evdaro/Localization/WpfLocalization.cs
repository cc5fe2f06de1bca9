/*
 * Resolves localized text for WPF code. On first use of the type, spreadsheet overrides for the
 * startup UI culture are loaded into a static key-to-text dictionary. The files are named after
 * the entry assembly plus the language or culture name, and are read from a Localization folder
 * and from the executable's folder. GetText checks that dictionary first, using the resource
 * manager's base name plus the key, and then falls back to the ResourceManager. It also expands
 * escapes and fills argument markers. Instances hold a list of selectable languages and can switch
 * the thread cultures.
 */
using System;
using evdaro.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;
using C1.WPF.Excel;
using System.IO;

namespace evdaro.Localization
{
	public abstract class WpfLocalization : System.ComponentModel.INotifyPropertyChanged
	{
		public abstract ResourceManager GetResourceManager();
		public static Dictionary<string, string> ExcelLocalizations { get; set; }
		static WpfLocalization()
		{
			ExcelLocalizations = new Dictionary<string, string>();
			string EntryLocation = Assembly.GetEntryAssembly().Location;
			string dir = Path.GetDirectoryName(EntryLocation);
			string name = Path.GetFileNameWithoutExtension(EntryLocation);

			var ci = Thread.CurrentThread.CurrentUICulture;
			// Files loaded later overwrite earlier keys, so the executable-folder file for the
			// full culture name takes precedence. The relative "Localization" path resolves
			// against the working directory.
			Test("Localization", name, ci);
			Test(dir, name: name, ci);
		}
		private static void Test(string dir,string name,CultureInfo ci)
		{
			try
			{
				// For entry app.exe under culture da-DK, this tries app.da.xlsx and then
				// app.da-DK.xlsx; a load error in the first skips the second because both share
				// one try.
				TestFile(Path.Combine(dir, name + "." + ci.TwoLetterISOLanguageName + ".xlsx"));
				TestFile(Path.Combine(dir, name + "." + ci.ToString() + ".xlsx"));
			}
			catch (Exception ex)
			{

			}
		}

		private static void TestFile(string fileName)
		{
			if (File.Exists(fileName))
			{
				var wb = new C1XLBook();
				wb.Load(fileName);
				foreach (XLSheet ws in wb.Sheets)
				{
					// Row 0 is skipped as a header. Column 0 holds the key and column 2 the text;
					// a missing key is stored as "<NAME>" and a missing text as empty.
					for (int r = 1; r < ws.Rows.Count; r++)
					{
						ExcelLocalizations[ws[r, 0].Value?.ToString() ?? "<NAME>"] = ws[r, 2].Value?.ToString() ?? "";
					}
				}
			}
		}

		static CultureInfo _EnglishCulture;
		/// <summary>
		/// The neutral English culture, created on first access and reused afterwards.
		/// </summary>
		public static CultureInfo EnglishCulture
		{
			get
			{
				if (_EnglishCulture == null)
				{
					_EnglishCulture = new CultureInfo("en");
				}
				return _EnglishCulture;
			}
		}
		public WpfLocalization()
		{         
			// Entry 0 is the UI culture current at construction. GetLanguageByName,
			// GetLanguageByCulture and InvariantLanguage all fall back to that entry.
			Languages = new List<Language>()
			{
				new Language(){FriendlyName="System",Name=System.Threading.Thread.CurrentThread.CurrentUICulture.Name},
				new Language(){FriendlyName="English(Invariant)",Name="" },
				new Language(){FriendlyName="English (US)",Name="en-us"},
				new Language(){FriendlyName="Danish",Name="da"}
			};
		}

		private List<Language> _Languages;
		public List<Language> Languages 
		{
			get { return _Languages; }
			set { _Languages = value; }
		}
		public Language GetLanguageByName(string name)
		{
			// A null or empty name returns null rather than the fallback entry; matching ignores
			// case through ToLower.
			if (string.IsNullOrEmpty(name))
				return null;
			var item = Languages.FirstOrDefault(a => a.Name.ToLower() == name.ToLower());
			if (item == null)
				return Languages[0];
			else
				return item;
		}
		public Language GetLanguageByCulture(CultureInfo ci)
		{
			var item = Languages.FirstOrDefault(a => a.Name.ToLower() == ci.Name.ToLower());
			if (item == null)
				return Languages[0];
			else
				return item;
		}
		public Language InvariantLanguage { get { return Languages[0]; } }
		public void ChangeLanguage(Language language)
		{
			try
			{
				if (language != null)
				{
					// An empty Name gives the invariant culture, while an unknown name throws and
					// is swallowed, leaving both cultures unchanged. Spreadsheet overrides were
					// loaded once for the startup culture and are not reloaded here.
					CultureInfo newCulture = new CultureInfo(language.Name);
					System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
					System.Threading.Thread.CurrentThread.CurrentUICulture = newCulture;
				}
			}
			catch (Exception ex)
			{

			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged(string propertyname)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
		}
		/// <summary>
		/// Uses the subclass's resource manager and the current UI culture.
		/// </summary>
		public string GetText(string resourceKey, params string[] arr)
		{
			return GetText(GetResourceManager(), resourceKey, arr);
		}
		public static string GetText(ResourceManager resourceManager, string resourceKey, params object[] arr)
		{
			return GetText(resourceManager, null, resourceKey, arr);
		}
		/// <summary>
		/// Lookup order is the spreadsheet entry "BaseName.key", then the resource manager for ci,
		/// or for the current UI culture when ci is null. A missing value or a lookup exception
		/// returns "&lt;key not found&gt;" without any formatting.
		/// </summary>
		public static string GetText(ResourceManager resourceManager, CultureInfo ci, string resourceKey, params object[] arr)		
		{
			string result = null;
			{
				{					
					var locKey = (resourceManager.BaseName + "." + resourceKey);
					string testValue=null;
					if (ExcelLocalizations.ContainsKey(locKey))
					{
						testValue = ExcelLocalizations[locKey];
					}
					else
					{
						try
						{
							if (ci == null)
								testValue = resourceManager.GetString(resourceKey);
							else
								testValue = resourceManager.GetString(resourceKey, ci);
						}
						catch (Exception ex) { }
					}
					if (testValue != null)
					{
						testValue = testValue.Replace("\\n", Environment.NewLine);
						testValue = testValue.Replace("\\t", "\t");
						if (arr != null)
						{
							for (int i = 0; i < arr.Length; i++)
							{
								// "<param1" takes arr[0], "<param2" takes arr[1], and so on; null
								// arguments become empty text.
								testValue = testValue.Replace("<param" + (i + 1), arr[i] != null ? arr[i].ToString() : "");
							}
						}                            
						result = testValue;
					}
					else
						return "<" + resourceKey + " not found>";
				}
			}
			// The same arguments then fill {0}-style placeholders. A malformed string, or a
			// placeholder index beyond the arguments, produces "<key error>".
			if (arr != null)
			{
				try
				{
					result = string.Format(result, arr);
				}
				catch (Exception ex)
				{
					result = "<" + resourceKey + " error>";
				}
			}
			return result;
		}
	}
	/// <summary>
	/// A selectable language: Name is the culture name passed to CultureInfo, and FriendlyName is
	/// the text shown to users.
	/// </summary>
	public class Language
	{
		public string Name { get; set; }
		public string FriendlyName { get; set; }
		internal static Language EnglishUSLanguage()
		{
			return new Language() { Name = "en-us", FriendlyName = "English (US)" };
		}
		public override string ToString()
		{
			return FriendlyName + " (" + Name + ")";
		}
	}
	/// <summary>
	/// Base for XAML markup extensions that carry a lookup key; ProvideValue is left to subclasses.
	/// </summary>
	public abstract class WpfLocalizationExtension : System.Windows.Markup.MarkupExtension
	{
		public string LocalizationKey { get; set; }
		public WpfLocalizationExtension() { }
		public WpfLocalizationExtension(string localizationkey)
		{
			LocalizationKey = localizationkey;
		}
	}
}
