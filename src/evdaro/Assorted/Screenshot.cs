using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace evdaro.Assorted
{
	public static class Screenshot
	{
		public static Bitmap GetScreenshot(Size size)
		{
			Bitmap screenshot = GetScreenshot();
			int width = size.Width;
			int height = (int)((float)size.Width / (float)screenshot.Width * (float)screenshot.Height);
			if (height > size.Height)
			{
				height = size.Height;
				width = (int)((float)size.Height / (float)screenshot.Height * (float)screenshot.Width);
			}
			Bitmap newBitmap = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(newBitmap);
			g.DrawImage(screenshot, new Rectangle(0, 0, width, height));
			g.Dispose();
			screenshot.Dispose();
			return newBitmap;
		}

		public static Bitmap GetScreenshot(Rectangle rect)
		{
			var monitor = Screen.FromPoint(new Point(rect.X, rect.Y));

			uint dpiX, dpiY;
			Environment.GetDpi(monitor, Environment.DpiType.Effective, out dpiX, out dpiY);

			if (dpiX != 96 || dpiY != 96)
			{
				var xScale = (float)dpiX / 96;
				var yScale = (float)dpiY / 96;

				rect.Width = (int)(rect.Width * xScale);
				rect.Height = (int)(rect.Height * yScale);
			}

			Bitmap newBitmap = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
         try
         {
            Graphics graphics = Graphics.FromImage(newBitmap);
            graphics.CopyFromScreen(rect.X, rect.Y, 0, 0, rect.Size, CopyPixelOperation.SourceCopy);
            graphics.Dispose();
         }
         catch (Exception)
         {
         }
			return newBitmap;
		}

		public static Bitmap GetScreenshot()
		{
			Rectangle rect = Screen.PrimaryScreen.Bounds;
			Bitmap newBitmap = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
			Graphics newGraphics = Graphics.FromImage(newBitmap);
         try
         {
            newGraphics.CopyFromScreen(Screen.PrimaryScreen.Bounds.X,
               Screen.PrimaryScreen.Bounds.Y,
               0,
               0,
               Screen.PrimaryScreen.Bounds.Size,
               CopyPixelOperation.SourceCopy);
            newGraphics.Dispose();
         }
         catch (Exception)
         {
         }
			return newBitmap;
		}

		public static void SaveScrenshot(string filename)
		{
			GetScreenshot().Save(filename, ImageFormat.Png);
		}
	}
}
