/*
 * Reads a named column from a DbDataReader and substitutes a fallback for DBNull: a fixed string,
 * 0 or false. GetBack turns null or DBNull into fixed text and anything else into its ToString.
 */
using System;
using System.Data.Common;

namespace evdaro.Database;
public static class DataConversions
{
   public static string GetString(DbDataReader reader, string col)
   {
      int ordinal = reader.GetOrdinal(col);
      if (reader.IsDBNull(ordinal))
         return gb.dic(48868);
      return reader.GetString(ordinal);
   }
   public static int GetInt(DbDataReader reader, string col)
   {
      int ordinal = reader.GetOrdinal(col);
      if (reader.IsDBNull(ordinal))
         return 0;
      return reader.GetInt32(ordinal);
   }
   public static bool GetBool(DbDataReader reader, string col)
   {
      // Accepts any value Convert.ToInt32 handles, so 1 or true give true and 0 gives false; a
      // non-numeric string throws FormatException.
      if (reader[col] == DBNull.Value)
         return false;
      if (Convert.ToInt32(reader[col]) == 0)
         return false;
      return true;
   }
   public static string GetBack(object obj)
   {
      if (obj == null)
         return gb.dic(48193);
      if (obj == DBNull.Value)
         return gb.dic(48193);
      return obj.ToString();
   }
}
