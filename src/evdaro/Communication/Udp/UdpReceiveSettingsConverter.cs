/*
 * Lets a property grid show UdpReceiveSettings as an expandable node whose text is the settings'
 * ToString. Conversion from text is left entirely to the base class, so values are edited through
 * the expanded sub-properties.
 */
namespace evdaro.Communication.Udp {
    using System;
    using System.ComponentModel;
    
    public class UdpReceiveSettingsConverter : ExpandableObjectConverter {
        
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            // Reports true for UdpReceiveSettings as a destination, but ConvertTo only handles
            // string itself; other targets go to the base.
            if ((destinationType == typeof(UdpReceiveSettings))) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if (((destinationType == typeof(string))
                        && (value is UdpReceiveSettings))) {
                return ((UdpReceiveSettings)value).ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return base.CanConvertFrom(context, sourceType);
        }
        
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            return base.ConvertFrom(context, culture, value);
        }
    }
}
