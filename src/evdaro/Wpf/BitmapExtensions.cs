/*
 * Converts a System.Drawing Bitmap into a WPF ImageSource through a GDI bitmap handle, sized to
 * the bitmap's own width and height.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace evdaro.Wpf
{
	public static class BitmapExtensions
	{
		public static ImageSource ToImageSource(this Bitmap bitmap)
		{
			var hBitmap = bitmap.GetHbitmap();
			try
			{
				var options = BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height);
				return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
				                                             Int32Rect.Empty, options);
			}
			finally
			{
				// Runs even when the conversion throws, so the handle made by GetHbitmap is always
				// released.
				NativeMethods.DeleteObject(hBitmap);
			}
		}
	}
}
