using evdaro.Wpf;
using System.ComponentModel;

namespace evdaro.Localization
{
	public class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		public LocalizedDescriptionAttribute(string descriptionKey)
		{
			string resourceKey = descriptionKey + "Description";
			DescriptionValue = evdaro.Wpf.Localization.GetText(Strings.ResourceManager, resourceKey);
		}
	}
}
