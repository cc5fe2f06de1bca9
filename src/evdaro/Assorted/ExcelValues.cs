using System;
using System.Globalization;

namespace evdaro.Assorted
{
	// The value readers that both Excel helpers (this one on C1 cells, evdaro.Excel's on EPPlus ranges) call.
	public static partial class ExcelHelper
	{
		/// <summary>A cell value as a number: numbers as they are, text parsed, 0 when it holds none.</summary>
		public static decimal GetDecimal(this object obj)
		{
			decimal d;
			if (obj == null || obj is string)
				return decimal.TryParse(obj as string, NumberStyles.Any, CultureInfo.CurrentCulture, out d) ? d : 0;
			return Convert.ToDecimal(obj);
		}

		public static int GetInt(this object obj)
		{
			return Convert.ToInt32(GetDecimal(obj));
		}

		/// <summary>A cell value as a date (Excel keeps dates as day numbers); 1900-01-01 when it is none.</summary>
		public static DateTime GetDate(this object obj)
		{
			if (obj is DateTime)
				return (DateTime)obj;
			if (obj is double)
				return DateTime.FromOADate((double)obj);
			return new DateTime(1900, 1, 1);
		}
	}
}
