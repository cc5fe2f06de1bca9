/*
 * Display-name attribute whose text is read from the Wpf Strings resources under the given key
 * when the attribute is constructed.
 */
using System.ComponentModel;

namespace evdaro.Localization
{
	public class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		public LocalizedDisplayNameAttribute(string displayNameKey)
		{
			DisplayNameValue = WpfLocalization.GetText(Wpf.Strings.ResourceManager, displayNameKey);
		}
	}
}
