/*
 * Display-name attribute for any target, reading its text by key from the Wpf Strings resources;
 * LocalizableEnumDisplayNameTypeConverter picks it up on enum fields.
 */
using System;
using System.ComponentModel;

namespace evdaro.Localization
{
	[AttributeUsage(AttributeTargets.All)]
	public class LocalizedEnumDisplayNameAttribute : DisplayNameAttribute
	{
		public LocalizedEnumDisplayNameAttribute(string displayNameKey) 
		{
			DisplayNameValue = WpfLocalization.GetText(Wpf.Strings.ResourceManager, displayNameKey);
		}
	}
}
