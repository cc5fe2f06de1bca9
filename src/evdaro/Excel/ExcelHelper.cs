using OfficeOpenXml;
using System;
using System.Collections.Generic;

namespace evdaro.Excel
{
    /// <summary> Excel helper class </summary>
    public static partial class ExcelHelper
    {
        /// <summary>Gets the string of range</summary>
        /// <param name="range">range to get string from</param>
        /// <returns>string</returns>
        public static string GetString(this ExcelRange range) { return GetString(range.Value); }
        /// <summary>gets string from object</summary>
        /// <param name="obj">object to convert to string</param>
        /// <returns>Converted string</returns>
        public static string GetString(object obj)
        {
            // A null cell value yields an empty string, never null, so callers can use the result
            // without a check.
            if (obj == null)
                return "";
            return obj.ToString();
        }

        /// <summary>gets int of range</summary>
        /// <param name="range">range to get int from</param>
        /// <returns>int</returns>
        public static int GetInt(this ExcelRange range) { return Assorted.ExcelHelper.GetInt(range.Value); }

        /// <summary>gets decimal of range</summary>
        /// <param name="range">range to get decimal from</param>
        /// <returns>decimal</returns>
        public static decimal GetDecimal(this ExcelRange range) { return Assorted.ExcelHelper.GetDecimal(range.Value); }

        /// <summary> gets datetime of range</summary>
        /// <param name="range">range to get date from</param>
        /// <returns>datetime</returns>
        public static DateTime GetDate(this ExcelRange range) { return Assorted.ExcelHelper.GetDate(range.Value); }



        /// <summary>
        /// Get SheetNames
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        public static string GetSheetNames(ExcelPackage package)
        {
            // An empty workbook yields an empty string.
            List<string> sheetNames = new List<string>();
            // The counter follows enumeration order and starts at 0, independent of any worksheet
            // index, e.g. "0: Data, 1: Summary".
            int i = 0;
            foreach (var worksheet in package.Workbook.Worksheets)
                sheetNames.Add(i++ + ": " + worksheet.Name);
            return String.Join(", ", sheetNames);
        }
    }
}
