/*
 * Supplies localized strings from a DataTable whose rows hold a key in column 0 and the text in
 * column 2. GetString takes the first row whose key matches, expands escaped newlines and fills
 * argument markers, and returns an error marker on any failure.
 */
using System;
using System.Data;

namespace evdaro.Localization
{
	public class DataTableLocalization : Localization
	{
		public DataTable DataTable;
		/// <summary>
		/// A null table is replaced by an empty three-column table, so every lookup then yields the
		/// error marker.
		/// </summary>
		public DataTableLocalization(DataTable dt)
		{
			if (dt == null)
			{
				dt = new DataTable("LocalizedStrings");
				dt.Columns.Add("Name", typeof(string));
				dt.Columns.Add("English", typeof(string));
				dt.Columns.Add("Additional_Comment", typeof(string));
			}
			DataTable = dt;  
		}
		public override string GetString(string name, object[] arr)
		{
			try
			{
				DataRow row = null;
				foreach (DataRow r in DataTable.Rows)
				{
					if (r[0].ToString() == name)
					{
						row = r;
						break;
					}
				}
				// When no row matches, row is still null and this throws, and the catch turns that
				// into the error marker.
				var result = row[2].ToString().Replace("\\n", Environment.NewLine);
				if (arr != null)
				{
					for (int i = 0; i < arr.Length; i++)
					{
						result = result.Replace("<param" + (i + 1), arr[i].ToString());
						result = String.Format(result, arr);
					}
				}
				return result;
			}
			catch (Exception)
			{
				return "<Error Loading '" + name + "'>";
			}
		}

		public override string GetStringPrintOuts(string name, object[] param)
		{
			throw new NotImplementedException();
		}
	}
}
