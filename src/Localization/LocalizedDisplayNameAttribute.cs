using System.ComponentModel;

namespace evdaro.Localization
{
	public class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		public LocalizedDisplayNameAttribute(string displayNameKey)
		{
			DisplayNameValue = evdaro.Wpf.Localization.GetText(Wpf.Strings.ResourceManager, displayNameKey);
		}
	}
}
