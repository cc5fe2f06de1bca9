using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using evdaro.Wpf;

namespace evdaro.Assorted
{
	public static class XamlExtensions
	{
		static XamlExtensions()
		{
			// XamlWriter then writes each binding as its {Binding ...} instead of the bound value
			XamlWriterEditorHelper.Register<BindingExpression, XamlWriterBindingConvertor>();
		}

		/// <summary>The element as XAML (without XML declaration, in the WPF namespace), bindings kept.</summary>
		public static string ToXaml(this FrameworkElement element)
		{
			// The static constructor has registered the binding convertor by now, so bound
			// properties are saved as markup.
			return XamlWriter.Save(element);
		}
	}
}
