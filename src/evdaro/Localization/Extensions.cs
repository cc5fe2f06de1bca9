/*
 * Treats a string as a template: escaped \n becomes a newline, then each argument fills its
 * "<paramN" marker and its composite-format placeholders.
 */
using System;

namespace evdaro.Localization
{
	public static class LocalizationExtensions
	{
		public static string Localize(this string localizedString, params object[] arr)
		{
			localizedString = localizedString.Replace("\\n", Environment.NewLine);
			if (arr != null)
			{
				for (int i = 0; i < arr.Length; i++)
				{
					// A failed replacement or format for one argument is ignored, and the string
					// stays as it was for the next one.
					try
					{
						localizedString = localizedString.Replace("<param" + (i + 1), arr[i].ToString());
						localizedString = String.Format(localizedString, arr);
					}
					catch (Exception)
					{
					}
				}
			}
			return localizedString;
		}
	}
}
