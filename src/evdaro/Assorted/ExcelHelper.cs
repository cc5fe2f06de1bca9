using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace evdaro.Assorted
{
	public static partial class ExcelHelper
	{
		public static string GetString(this C1.WPF.Excel.XLCell obj)
		{
			return GetString(obj.Value);
		}

		public static string GetString(this object obj)
		{
			if (obj != null)
				return obj.ToString();
			else
				return "";
		}

		public static int GetInt(this C1.WPF.Excel.XLCell obj)
		{
			return GetInt(obj.Value);
		}

		public static decimal GetDecimal(this C1.WPF.Excel.XLCell obj)
		{
			return GetDecimal(obj.Value);
		}

		public static System.DateTime GetDate(this C1.WPF.Excel.XLCell obj)
		{
			return GetDate(obj.Value);
		}

		public static void AutoSizeColumns(this C1.WPF.Excel.XLSheet sheet)
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				for (int col = 0; col < sheet.Columns.Count; col++)
				{
					int colWidth = -1;

					for (int row = 0; row < sheet.Rows.Count; row++)
					{
						var value = sheet[row, col].Value;
						if (value == null)
							continue;

						var valueString = value.ToString();

						C1.WPF.Excel.XLStyle style = sheet[row, col].Style;

						// Should we examine string formatting?
						if (style != null && style.Format.Length > 0 && value is IFormattable)
						{
							string netFormat = C1.WPF.Excel.XLStyle.FormatXLToDotNet(style.Format);
							valueString = (value as IFormattable).ToString(netFormat, CultureInfo.CurrentCulture);
						}

						C1.WPF.Excel.XLFont f = sheet.Book.DefaultFont;

						// use custom cell font if there is one
						if (style != null && style.Font != null)
							f = style.Font;

						var font = new Font(f.FontName, f.FontSize, f.Bold ? FontStyle.Bold : FontStyle.Regular);
						var size = Size.Ceiling(g.MeasureString(valueString + "MM", font));
						font.Dispose();

						if (size.Width > colWidth)
							colWidth = size.Width;
					}
					if (colWidth > -1)
						sheet.Columns[col].Width = C1.WPF.Excel.C1XLBook.PixelsToTwips(colWidth);
				}
			}
		}

		public static void AutoSizeColumnsAlternative(this C1.C1Excel.XLSheet sheet)
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				for (int col = 0; col < sheet.Columns.Count; col++)
				{
					int colWidth = -1;

					for (int row = 0; row < sheet.Rows.Count; row++)
					{
						var value = sheet[row, col].Value;
						if (value == null)
							continue;

						var valueString = value.ToString();

						C1.C1Excel.XLStyle style = sheet[row, col].Style;

						// Should we examine string formatting?
						if (style != null && style.Format.Length > 0 && value is IFormattable)
						{
							string netFormat = C1.WPF.Excel.XLStyle.FormatXLToDotNet(style.Format);
							valueString = (value as IFormattable).ToString(netFormat, CultureInfo.CurrentCulture);
						}

						var f = sheet.Book.DefaultFont;

						// use custom cell font if there is one
						if (style != null && style.Font != null)
							f = style.Font;

						var font = new System.Drawing.Font(f.Name, f.Size, f.Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
						var size = System.Drawing.Size.Ceiling(g.MeasureString(valueString + "MMメートル", font));
						font.Dispose();

						if (size.Width > colWidth)
							colWidth = size.Width;
					}
					if (colWidth > -1)
						sheet.Columns[col].Width = C1.WPF.Excel.C1XLBook.PixelsToTwips(colWidth);
				}
			}
		}

		public static void AutoSizeColumnsAlternative(this C1.WPF.Excel.XLSheet sheet)
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				for (int col = 0; col < sheet.Columns.Count; col++)
				{
					int colWidth = -1;

					for (int row = 0; row < sheet.Rows.Count; row++)
					{
						var value = sheet[row, col].Value;
						if (value == null)
							continue;

						var valueString = value.ToString();

						C1.WPF.Excel.XLStyle style = sheet[row, col].Style;

						// Should we examine string formatting?
						if (style != null && style.Format.Length > 0 && value is IFormattable)
						{
							string netFormat = C1.WPF.Excel.XLStyle.FormatXLToDotNet(style.Format);
							valueString = (value as IFormattable).ToString(netFormat, CultureInfo.CurrentCulture);
						}

						C1.WPF.Excel.XLFont f = sheet.Book.DefaultFont;

						// use custom cell font if there is one
						if (style != null && style.Font != null)
							f = style.Font;

						var font = new System.Drawing.Font(f.FontName, f.FontSize, f.Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
						var size = System.Drawing.Size.Ceiling(g.MeasureString(valueString + "MMメートル", font));
						font.Dispose();

						if (size.Width > colWidth)
							colWidth = size.Width;
					}
					if (colWidth > -1)
						sheet.Columns[col].Width = C1.WPF.Excel.C1XLBook.PixelsToTwips(colWidth);
				}
			}
		}

		public static string GetSheetNames(C1.WPF.Excel.C1XLBook book)
		{
			List<string> se = new List<string>();
			int i = 0;
			foreach (C1.WPF.Excel.XLSheet sh in book.Sheets)
				se.Add(i++ + ": " + sh.Name);
			return string.Join("; ", se);
		}

		public static void WriteDaytime(C1.WPF.Excel.C1XLBook book, C1.WPF.Excel.XLCell cell, evdaro.Competition.Time time)
		{
			string excelFormat = "[$-x-systime]h:mm:ss.00";
			cell.Value = time.ToOLEAutomationTime();

			cell.Style = new C1.WPF.Excel.XLStyle(book);
			cell.Style.Format = excelFormat;
		}
	}
}
