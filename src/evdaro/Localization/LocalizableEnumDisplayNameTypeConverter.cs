/*
 * Converts enum values to text and back, using a field's DisplayNameAttribute (or subclass) when
 * it has a non-empty name. ConvertTo records each name it produces in a static dictionary, and
 * ConvertFrom reads that dictionary. A display name therefore converts back only after ConvertTo
 * has produced it in this process; other input goes to the base EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace evdaro.Localization
{
	public class LocalizableEnumDisplayNameTypeConverter : EnumConverter
	{
		#region Class variables
		/// <summary>
		/// Shared by all instances and enum types. Keys are the enum type's full name joined
		/// directly to the display name, so equal names in different enums stay apart.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, object> lookupResults = new System.Collections.Generic.Dictionary<string, object>();
		#endregion

		#region Constructors
		public LocalizableEnumDisplayNameTypeConverter(Type type)
			: base(type)
		{
		}
		#endregion

		#region Methods
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(String))
			{
				
				// The loop body runs at most once; break leaves it when no field matches.
				while (value != null) 
				{
					// A field is found only when ToString names a single member, so combined flag
					// values produce an empty string.
					FieldInfo fi = value.GetType().GetField(value.ToString());
					if (fi != null)
					{
						// Check for an attribute
						DisplayNameAttribute[] dna =
							(DisplayNameAttribute[])fi.GetCustomAttributes(typeof(DisplayNameAttribute), false);

						string name;
						if ((dna.Length > 0) && !string.IsNullOrEmpty(dna[0].DisplayName))
							name = dna[0].DisplayName;
						else
							name = value.ToString();

						var nt = value.GetType().FullName + name;
						lookupResults[nt] = value;
						return name;
					}
					break;
				}
				return string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		
		public override object ConvertFrom(ITypeDescriptorContext context,CultureInfo culture, object value)
		{
			while (value != null)
			{
				if (lookupResults.ContainsKey(EnumType.FullName + value.ToString()))
				{
					return lookupResults[EnumType.FullName + value.ToString()];
				}
				break;
			}
			return base.ConvertFrom(context, culture, value);
		}
		#endregion
	} 
}
