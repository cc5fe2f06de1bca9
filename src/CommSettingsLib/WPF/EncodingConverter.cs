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
            return new TypeConverter.StandardValuesCollection(new string[]
            {
                "UTF8", "Unicode", "Default","ASCII","Latin 1","Baltic (ISO)","Cyrillic (Windows)","GB2312"
            });
        }

    }
}
