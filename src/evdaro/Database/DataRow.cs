/*
 * Wraps a System.Data.DataRow with typed getters that replace null or DBNull with a fallback: a
 * fixed string, 0, false, decimal zero or a fixed date. Non-null values are cast directly, so the
 * stored type must match.
 */
using System;

namespace evdaro.Database;
public class DataRow
{
   private System.Data.DataRow dataRow;
   public DataRow(System.Data.DataRow row)
   {
      dataRow = row;
   }
   public string GetString(string column)
   {
      if (dataRow[column] == null || dataRow[column] == DBNull.Value)
         return gb.dic(48868);
      return dataRow[column].ToString();
   }
   public int GetInt(string column)
   {
      if (dataRow[column] == null || dataRow[column] == DBNull.Value)
         return 0;
      // A bool maps to 0 or 1. Anything else must be a boxed int, so a long value throws
      // InvalidCastException.
      if (dataRow[column].GetType() == typeof(bool))
         if (!(bool)dataRow[column])
            return 0;
         else
            return 1;
      return (int)dataRow[column];
   }
   public bool GetBool(string column)
   {
      if (dataRow[column] == null || dataRow[column] == DBNull.Value)
         return false;
      if (Convert.ToInt32(dataRow[column]) == 0)
         return false;
      return true;
   }
   public decimal GetDecimal(string column)
   {
      if (dataRow[column] == null || dataRow[column] == DBNull.Value)
         return decimal.Zero;
      return (decimal)dataRow[column];
   }
   /// <summary>
   /// The fallback is defaultValue.ToString(), so a null default throws when the column is empty.
   /// </summary>
   public string this[string colName, object defaultValue]
   {
      get
      {
         if (dataRow[colName] == null || dataRow[colName] == DBNull.Value)
            return defaultValue.ToString();
         return dataRow[colName].ToString();
      }
   }
   public DateTime GetDate(string column)
   {
      if (dataRow[column] == null || dataRow[column] == DBNull.Value)
         return new DateTime(1900, 1, 1);
      return (DateTime)dataRow[column];
   }
}
