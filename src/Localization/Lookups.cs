// Lookups in the string resources that callers name as Language.dic, Translator.Translate and "key".Map().
namespace evdaro.Reports
{
	/// <summary>Report texts (page footers, default fonts): the translation from evdaro.Wpf.Strings, else the text itself.</summary>
	internal static class Language
	{
		public static string dic(string text)
		{
			return evdaro.Wpf.Strings.ResourceManager.GetString(text) ?? text;
		}
	}
}

namespace QuariRex
{
	using QuariRex.Localization;

	internal static class Translator
	{
		/// <summary>The app's text for the key (QuariRex.Localization.Strings, with the Excel overrides).</summary>
		public static string Translate(string key)
		{
			return AppLocalization.GetLocalizedText(key);
		}

		/// <summary>The app's text for the key, null where the key is missing.</summary>
		public static string Map(this string key)
		{
			return Strings.ResourceManager.GetString(key);
		}
	}
}
