using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace evdaro.Communication.Wpf
{
    /// <summary>
    /// Using a Markup extension to localize XAML stuffs.
    /// <para>
    /// in the .resx file you will need to create the following sample
    /// keys with friendly names ex:
    /// 
    /// LocalizationKey             FriendlyName
    /// lblFirstName.Content        Label Text
    /// lblFirstName.Tooltip        Label Tooltip
    /// cmdQuit.Content             Button Text
    /// cmdQuit.Tooltip             Button Tooltip
    /// 
    /// then in the XAML do one of these to implement:
    /// 
    /// <Label Content="{loc:LocalizationExtension LocalizationKey=lblFirstName.Content}"
    /// Tooltip="{loc:LocalizationExtension LocalizationKey=lblFirstName.Tooltip}" />
    /// 
    /// or this:
    /// 
    /// <Label Content="{loc:LocalizationExtension lblFirstName.Content}"
    /// Tooltip="{loc:LocalizationExtension lblFirstName.Tooltip}" />
    /// </para>
    /// </summary>
    public class LocalizationExtension : MarkupExtension
    {
        /// <summary>
        /// Used by the LocalizationKey=... form in XAML.
        /// </summary>
        public LocalizationExtension()
        {
            // Default constructor
        }

        /// <summary>
        /// Used by the positional form, where the key follows the extension name directly.
        /// </summary>
        public LocalizationExtension(string localizationkey)
        {
            LocalizationKey = localizationkey;
        }

        public string LocalizationKey { get; set; }

        /// <summary>
        /// Returns a plain string, not a binding, so the value is fixed when the XAML loads and a
        /// later ChangeLanguage does not update it. A null key makes GetString throw, and GetText
        /// turns that into its fallback text.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Localization.GetText(Strings.ResourceManager, LocalizationKey);
        }
    }
}

namespace evdaro.Communication.Wpf
{
    public partial class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string descriptionKey)
        {
            // The lookup key is the given key plus a suffix from the string table. The text is
            // resolved in the culture current when the attribute is instantiated.
            var descriptionId = descriptionKey + dic["040d7fdd_0"];
            DescriptionValue = Localization.GetText(descriptionId);
        }
    }

    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string categoryKey)
            : base(categoryKey)
        { }

        /// <summary>
        /// CategoryAttribute calls this on first access to Category and caches the result, so later
        /// culture changes are not reflected.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Localization.GetText(value);
        }
    }

    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayNameKey)
        {
            // Resolved once, when the attribute object is created by a reflection query.
            DisplayNameValue = Localization.GetText(displayNameKey);
        }
    }

    /// <summary>
    /// AttributeTargets.All allows placement on enum fields, where
    /// LocalizableEnumDisplayNameTypeConverter reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedEnumDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedEnumDisplayNameAttribute(string displayNameKey)
        {
            DisplayNameValue = Localization.GetText(displayNameKey);
        }
    }

    public class LocalizableEnumDisplayNameTypeConverter : EnumConverter
    {
        /// <summary>
        /// Shared by all converter instances. The key is the enum type's full name plus the shown
        /// text, so equal text on different enums does not collide. Entries are never removed, so
        /// text shown under an earlier culture still converts back.
        /// </summary>
        static Dictionary<string, object> dicCacheEnum = new Dictionary<string, object>();
        public LocalizableEnumDisplayNameTypeConverter(Type type) :
            base(type) { }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            string stringValue;
            if (destinationType == typeof(string))
            {
                if (value == null)
                {
                    return string.Empty;
                }

                // A field is found only for a single defined member. Flag combinations or
                // undefined values format as lists or numbers, so no field matches and an empty
                // string is returned.
                FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
                if (fieldInfo == null)
                {
                    return string.Empty;
                }

                //Determine if a display name is used for the specified
                //Enum Value.  If display name is not used, default back to
                //Enum.member name.
                var attribs = (DisplayNameAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayNameAttribute), false);
                // Only the first DisplayNameAttribute declared on the field counts. An empty
                // display name falls back to the member name.
                stringValue = attribs.Length == 0 || string.IsNullOrEmpty(attribs[0].DisplayName) ? value.ToString() : attribs[0].DisplayName;

                // Records the shown text so ConvertFrom can map it back to the value.
                dicCacheEnum[value.GetType().FullName + stringValue] = value;

                return stringValue;
            }

            // Pass unhandled cases to base class.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Text never produced by ConvertTo misses the cache and goes to EnumConverter, which
            // parses member names.
            if (value != null && dicCacheEnum.ContainsKey(EnumType.FullName + value.ToString())) return dicCacheEnum[EnumType.FullName + value.ToString()];

            return base.ConvertFrom(context, culture, value);
        }
    }
}
