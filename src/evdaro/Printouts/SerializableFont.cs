/*
 * Keeps a font as a family name, size and style, with a parameterless constructor and settable
 * members, and builds a real System.Drawing.Font from them on demand. SerializableFontEditor lets
 * a PropertyGrid pick one through a FontDialog. SerializableFontConverter turns one into display
 * text, or turns a Font into one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace evdaro.Printouts
{
    public class SerializableFont
    {
        /// <summary>
        /// Copies only the family name, size and style. The Font's unit is dropped, and ToFont
        /// treats Size as points.
        /// </summary>
        public SerializableFont(Font f)
        {
            _FontFamily = f.FontFamily.Name;
            size = f.Size;
            style = f.Style;
        }

        public SerializableFont()
        {
        }

        public string FontFamily
        {
            set
            {
                _FontFamily = value;
            }
            get
            {
                return _FontFamily;
            }
        }

        public float Size
        {
            get { return size; }
            set { size = value; }
        }



        public FontStyle Style
        {
            get { return style; }
            set { style = value; }
        }

        /// <summary>
        /// Builds the Font once and caches it. The setters do not clear the cache, so changes made
        /// after the first call are not seen.
        /// </summary>
        public Font ToFont()
        {
            if (this.font == null)
            {
                this.font = new Font(_FontFamily, size, style);
            }
            return this.font;
        }

        private string _FontFamily;
        public float size;

        public FontStyle style;

        private System.Drawing.Font font = null;
    }

    public class SerializableFontEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// Modal makes the grid show a button that calls EditValue.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// value must be a SerializableFont, or the cast throws. OK returns a new instance built
        /// from the chosen font; cancel returns the original object.
        /// </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            using (System.Windows.Forms.FontDialog fd = new System.Windows.Forms.FontDialog())
            {
                fd.Font = ((SerializableFont)value).ToFont();

                if (fd.ShowDialog() == DialogResult.OK)
                {

                    return new SerializableFont(fd.Font);
                }
                return value;
            }
        }

        public override void PaintValue(System.Drawing.Design.PaintValueEventArgs e)
        {
            base.PaintValue(e);
        }
    }

    public class SerializableFontConverter : System.Drawing.FontConverter
    {
        /// <summary>
        /// Adds SerializableFont as a target on top of what FontConverter supports.
        /// </summary>
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(SerializableFont))
            {
                return true;
            }
            else
            {
                return base.CanConvertTo(context, destinationType);
            }
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Display text is the family, size and style joined by commas; for example, size 8 and
            // Italic give "family, 8, Italic".
            if ((destinationType == typeof(string)) && (value is SerializableFont))
            {

                SerializableFont sf = ((SerializableFont)value);

                return sf.FontFamily + ", " + sf.Size.ToString() + ", " + sf.Style.ToString();
            }
            else if (destinationType == typeof(SerializableFont) && (value is Font || value is SerializableFont))
            {
                // A Font is wrapped in a new instance, and a SerializableFont is returned as the
                // same object.
                return value is Font ? new SerializableFont((Font)value) : value;
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
