/*
 * Gives the string Encoding setting a fixed drop-down list of encoding names in a property grid.
 */
using evdaro.Communication;
using evdaro.Communication.Udp;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace evdaro.Communication
{
    public class EncodingConverter : System.ComponentModel.StringConverter
    {

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {

            return true;

        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // GetStandardValuesExclusive is not overridden, so the list is not exclusive and a
            // name outside it can still be typed.
            return new TypeConverter.StandardValuesCollection(new string[]
            {
                "UTF8", "Unicode", "Default","ASCII","iso-8859-1","iso-8859-4","windows-1251","GB2312"
            });
        }

    }
}
