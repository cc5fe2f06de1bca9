/*
 * Shows CommunicationSettings in a property grid as an expandable node whose collapsed text comes
 * from ToString, that is, InfoString.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace evdaro.Communication
{
    public class CommunicationSettingsConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Claims conversion to CommunicationSettings itself, while ConvertTo handles only
            // string and passes every other destination to the base converter.
            if (destinationType == typeof(CommunicationSettings))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // to string
            if (destinationType == typeof(string))
            {
                if (value is CommunicationSettings)
                {
                    return ((CommunicationSettings)value).ToString();
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
