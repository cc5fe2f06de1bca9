using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace evdaro.Assorted
{
	public static class StringExtensions
	{
		public enum enumAlignment
		{
			Left,
			Right,
			Center
		}

		/// <summary>
		/// Finde die gleiche, am Anfang gleiche Zeichen bei Strings
		/// </summary>
		public static string FindIdenticalBeginning(this string strA, string strB)
		{
			string beginning = "";
			int len = 0;
			for (int i = 1; i <= Math.Min(strA.Length, strB.Length); i++)
			{
				string a = strA.Substring(0, i);
				string b = strB.Substring(0, i);
				if (a != b)
				{
					break;
				}
				len = i;
			}
			if (len > 0)
			{
				beginning = strA.Substring(0, len);
			}
			return beginning;
		}

		public static string FindIdenticalBeginning(params string[] strings)
		{
			string found = strings[0];
			for (int i = 1; i < strings.Length; i++)
			{
				found = found.FindIdenticalBeginning(strings[i]);
				if (found == "")
				{
					break;
				}
			}
			return found;
		}

		public static bool IsNullOrEmpty(this object obj)
		{
			if (obj == null)
			{
				return true;
			}
			if(obj is DBNull)
			{
				return true;
			}
			if(obj is string)
			{
				string str = (string)obj;
				if(str == "")
				{
					return true;
				}
			}
			return false;
		}

		public static string Format(this string formatString, params KeyValuePair<string, object>[] values)
		{
			try
			{
				foreach (KeyValuePair<string, object> item in values)
				{
					formatString = formatString.Replace(@"%" + item.Key + @"%", item.Value.ToString());
				}
				return formatString;
			}
			catch (Exception)
			{
				return formatString + @" - (Error in String.Format)";
			}
		}

		public static string Format(this string formatString, params object[] values)
		{
			try
			{
				return string.Format(formatString, values);
			}
			catch (Exception)
			{
				return formatString + @" - (Error in String.Format)";
			}
		}

		public static string Trim(this string str, int length, enumAlignment align = enumAlignment.Left,
			string paddingCharacter = " ", bool doNotTrim=false)
		{
			while (str == null)
			{
				str = "";
			}

			if (str.Length > length)
			{
				if (!doNotTrim)
				{
					switch (align)
					{
						case enumAlignment.Left:
							str = str.Substring(0, length);
							break;
						case enumAlignment.Right:
							str = str.Substring(str.Length - length, length);
							break;
						case enumAlignment.Center:
							str = str.Substring(0, length);
							break;
					}
				}
			}
			int alignCounter = 0;
			while (paddingCharacter != null && paddingCharacter.Length > 0 && str.Length < length)
			{
				switch (align)
				{
					case enumAlignment.Left:
						str += paddingCharacter;
						break;
					case enumAlignment.Right:
						str = paddingCharacter + str;
						break;
					case enumAlignment.Center:
						if ((alignCounter++) % 2 == 0)
						{
							str += paddingCharacter;
						}
						else
						{
							str = paddingCharacter + str;
						}
						break;
				}

			}

			return str;
		}

		public static string ToSizeString(this int bytes)
		{
			for (float div = bytes / 1000f; div > 1; )
			{
				float div2 = div / 1000f;
				if (div2 > 1)
				{
					return div2.ToString("0.000") + " MB";
				}
				return div.ToString("0.000") + " KB";
			}
			return bytes.ToString() + " Byte";
		}

		public static string ToNormalCase(string text)
		{
			char[] chars = text.Trim().ToLower().ToCharArray();

			for (int i = 0; i < chars.Length; i++)
			{
				if (i == 0 || char.IsPunctuation(chars[i - 1]) || char.IsSeparator(chars[i - 1]) || char.IsSymbol(chars[i - 1]))
				{
					// its a new word
					chars[i] = char.ToUpper(chars[i]);
				}
			}

			return new string(chars);
		}
		
		public static string RemoveSpecialCharacters(this string str)
		{
			str = str.Replace("ö", "oe").Replace("Ö", "Oe").Replace("ü", "ue")
				.Replace("Ü","Ue").Replace("ä","ae").Replace("Ä", "Ae").Replace("ß", "ss");
			
			string normalizedString = str.Normalize(NormalizationForm.FormD);
			StringBuilder stringBuilder = new StringBuilder();

			for (int i = 0; i < normalizedString.Length; i++)
			{
				char c = normalizedString[i];
				if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c)
					!= System.Globalization.UnicodeCategory.NonSpacingMark)
					stringBuilder.Append(c);
			}

			return stringBuilder
				.ToString()
				.Normalize(NormalizationForm.FormC);
		}

		public static int CalculateDamerauLevenshteinDistanceTo(this string sourceString, string targetString)
		{
			// Step 1
			if (string.IsNullOrEmpty(sourceString))
			{
				if (string.IsNullOrEmpty(targetString))
				{
					return 0;
				}
				return targetString.Length;
			}
			else
			{
				if (string.IsNullOrEmpty(targetString))
				{
					return sourceString.Length;
				}
			}
			int n = sourceString.Length;
			int m = targetString.Length;
			int[,] H = new int[n + 1, m + 1];

			// Step 2
			int i, j;
			for (i = 0; i <= H.GetUpperBound(0); i++)
			{
				H[i, 0] = i;
			}

			for (j = 0; j <= H.GetUpperBound(1); j++)
			{
				H[0, j] = j;
			}

			// Step 3
			for (i = 1; i <= H.GetUpperBound(0); i++)
			{

				// Step 4
				for (j = 1; j <= H.GetUpperBound(1); j++)
				{
					// Step 5
					int cost = sourceString[i - 1] == targetString[j - 1] ? 0 : 1;

					// Step 6
					int above = H[i - 1, j] + 1;
					int left = H[i, j - 1] + 1;
					int diag = H[i - 1, j - 1] + cost;
					H[i, j] = Math.Min(above, Math.Min(left, diag));

					// Step 6A: Cover transposition, in addition to deletion,
					// insertion and substitution.

					if (i > 1 && j > 1 && sourceString[i - 1] == targetString[j - 2]
						&& sourceString[i - 2] == targetString[j - 1])
					{
						H[i, j] = Math.Min(H[i, j], H[i - 2, j - 2] + cost);
					}
				}
			}

			// Step 7
			return H[H.GetUpperBound(0), H.GetUpperBound(1)];
		}

		public static void ParseLastnameFirstname(string combinedString, out string lastname, out string firstname)
		{
			int pos = combinedString.IndexOf(",");
			if (pos >= 0)
			{
				lastname = combinedString.Substring(0, pos);
				firstname = combinedString.Substring(pos + 1);
			}
			else
			{
				lastname = combinedString;
				firstname = "";
			}
		}

		public static void ParseFirstnameLastname(string combinedString, out string firstname, out string lastname)
		{
			int pos = combinedString.IndexOf(" ");
			if (pos >= 0)
			{
				firstname = combinedString.Substring(0, pos);
				lastname = combinedString.Substring(pos + 1);
			}
			else
			{
				lastname = combinedString;
				firstname = "";
			}
		}

		public static void ParseLastnameFirstnameWithComma(string combinedString, out string firstname, out string lastname)
		{
			int pos = combinedString.IndexOf(",");
			if (pos >= 0)
			{
				lastname = combinedString.Substring(0, pos).Trim();
				firstname = combinedString.Substring(pos + 1).Trim();
			}
			else
			{
				lastname = combinedString;
				firstname = "";
			}
		}

		public static string ToAsciiString(this string str, string replacement = "_")
		{
			return System.Text.RegularExpressions.Regex.Replace(str, @"[^\u0000-\u007F]", replacement,
				 System.Text.RegularExpressions.RegexOptions.Compiled);
		}

		public static string Shuffle(this string str)
		{
			if (str.IsNullOrEmpty())
			{
				return "";
			}
			char[] array = str.ToCharArray();
			System.Random rnd = Random.Rnd;
			int n = array.Length;
			while (n > 1)
			{
				n--;
				int k = rnd.Next(n + 1);
				char value = array[k];
				array[k] = array[n];
				array[n] = value;
			}
			return new string(array);
		}

		public static string Replace(this string originalString, int startIndex, string replaceString)
		{
			string result="";
			if (startIndex > 0)
			{
				result += originalString.Substring(0, startIndex);
			}
			result += replaceString;
			if (startIndex + replaceString.Length < originalString.Length)
				result += originalString.Substring(startIndex + replaceString.Length);
			return result;
		}
	}
}
