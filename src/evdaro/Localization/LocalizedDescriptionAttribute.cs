/*
 * Description text is looked up once, when the attribute is built, under the key with
 * "Description" appended; key "Speed" reads "SpeedDescription".
 */
using evdaro.Wpf;
using System.ComponentModel;

namespace evdaro.Localization
{
	public class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		public LocalizedDescriptionAttribute(string descriptionKey)
		{
			string resourceKey = descriptionKey + "Description";
			DescriptionValue = WpfLocalization.GetText(Strings.ResourceManager, resourceKey);
		}
	}
}
