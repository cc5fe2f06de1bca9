/*
 * Lets a BindingExpression be converted to a MarkupExtension by returning its ParentBinding.
 * Registers a chosen type converter on a type at runtime through TypeDescriptor, rather than
 * through a compile-time attribute.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace evdaro.Wpf
{
	public class XamlWriterBindingConvertor : ExpressionConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(MarkupExtension)) return true;
			return false;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(MarkupExtension))
			{
				var val = value as BindingExpression;
				// Any other value asked for as a MarkupExtension throws a plain Exception instead
				// of falling back to the base converter.
				if (!(value is BindingExpression)) throw new Exception();
				return val.ParentBinding;
			}
			return base.ConvertTo(context, culture, value, destinationType); 
		}
	}

	public static class XamlWriterEditorHelper
	{
		public static void Register<T, TC>()
		{
			Attribute[] attributes = new Attribute[] { new TypeConverterAttribute(typeof(TC)) };
			TypeDescriptor.AddAttributes(typeof(T), attributes);
		}
	}
}
