/*
 * Supplies property-grid conversions for serial settings. BaudrateConverter offers fixed baud
 * choices while still accepting typed values, and SerialSettingsConverter makes SerialSettings
 * expandable and shows it as its comma-joined ToString text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace evdaro.Communication.Serial
{
    public class BaudrateConverter : Int32Converter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            //true means show a combobox
            return true;
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The same five rates as SerialPort.ValidBaudrates; other integers are still accepted
            // because the list is not exclusive.
            return new StandardValuesCollection(new List<int> { 2400, 4800, 9600, 19200,38400});
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            //true will limit to list. false will show the list, but allow free-form entry 
            return false;
        }
    }


    public class SerialSettingsConverter : ExpandableObjectConverter
    {
        #region convert to

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reports SerialSettings as a target type and leaves any other type to the base
            // converter.
            if (destinationType == typeof(SerialSettings))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only string targets are produced here, through SerialSettings.ToString, e.g.
            // COM1,38400,None,8,None,One.
            if (destinationType == typeof(string) && value is SerialSettings)
            {
                return ((SerialSettings)value).ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        #endregion convert to

        #region convert from

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Defers entirely to the base converter, so the comma text that ConvertTo produces is not
        /// parsed back here.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }

        #endregion convert from
    }
}
