/*
 * Wraps a DbProviderFactory and a connection string so callers can create connections, commands,
 * adapters and parameters without naming a provider, and hands out provider-specific SQL fragments
 * chosen by dataAccess. Constructors taking enumDataAccess resolve the factory through GetFactory.
 * Those taking a factory leave dataAccess at None, so every SQL fragment member throws
 * NotSupportedException for them. Each Get* call creates new objects, and connections come back
 * unopened for the caller to open and close. SQLGetDatabases and UpdateOrInsert are the only
 * members that run SQL themselves.
 */
using System;
using System.Data;
using System.Data.Common;

namespace evdaro.Database;
public class DataAbstraction
{
   /// <summary>
   /// Set by SetDataAccess or by a factory constructor; every Get* method dereferences it.
   /// </summary>
   private DbProviderFactory factory;
   /// <summary>
   /// Changing this field later does not change factory, which SetDataAccess chose from the value
   /// given to the constructor.
   /// </summary>
   public enumDataAccess dataAccess;
   /// <summary>
   /// Read by the parameterless GetConnection and by GetCommand(text).
   /// </summary>
   public string ConnString;
   public DataAbstraction(enumDataAccess da, string connString)
   {
      SetDataAccess(da);
      ConnString = connString;
   }
   /// <summary>
   /// Passes the same value that BuildConnectionString compares databaseName with, so the database
   /// segment is left out of the string.
   /// </summary>
   public DataAbstraction(enumDataAccess da, DatabaseSettingsBasic settings)
   {
      SetDataAccess(da);
      BuildConnectionString(settings, gb.dic(48868));
   }
   public DataAbstraction(enumDataAccess da, DatabaseSettingsBasic settings, string databaseName)
   {
      SetDataAccess(da);
      BuildConnectionString(settings, databaseName);
   }
   /// <summary>
   /// dataAccess stays None here, which BuildConnectionString handles like MSSQL and MySQL.
   /// </summary>
   public DataAbstraction(DbProviderFactory factory, DatabaseSettingsBasic settings, string databaseName)
   {
      this.factory = factory;
      BuildConnectionString(settings, databaseName);
   }
   public DataAbstraction(enumDataAccess da, DatabaseSettingsAsync settings)
   {
      SetDataAccess(da);
      BuildAsyncConnectionString(settings);
   }
   public DataAbstraction(DbProviderFactory factory, DatabaseSettingsBasic settings)
   {
      this.factory = factory;
      BuildConnectionString(settings, gb.dic(48868));
   }
   public DbConnection GetConnection()
   {
      DbConnection connection = factory.CreateConnection();
      connection.ConnectionString = ConnString;
      return connection;
   }
   public DbConnection GetConnection(string connString)
   {
      DbConnection connection = factory.CreateConnection();
      connection.ConnectionString = connString;
      return connection;
   }
   public DbCommand GetCommand(
   string text,
   DbConnection conn)
   {
      DbCommand command = factory.CreateCommand();
      command.CommandText = text;
      command.Connection = conn;
      return command;
   }
   /// <summary>
   /// Each call makes a new unopened connection; the caller opens and closes command.Connection.
   /// </summary>
   public DbCommand GetCommand(string text)
   {
      DbCommand command = factory.CreateCommand();
      command.CommandText = text;
      command.Connection = GetConnection();
      return command;
   }
   public DbCommand GetCommand(string text, string connString)
   {
      DbCommand command = factory.CreateCommand();
      command.CommandText = text;
      command.Connection = GetConnection(connString);
      return command;
   }
   /// <summary>
   /// DbDataAdapter.Fill opens a closed connection and closes it again afterwards, so these
   /// adapters can be filled without opening the connection first.
   /// </summary>
   public DbDataAdapter GetAdapter(
   string text,
   DbConnection conn)
   {
      DbDataAdapter adapter = factory.CreateDataAdapter();
      adapter.SelectCommand = GetCommand(text, conn);
      return adapter;
   }
   public DbDataAdapter GetAdapter(string text, string connString)
   {
      DbDataAdapter adapter = factory.CreateDataAdapter();
      adapter.SelectCommand = GetCommand(text, connString);
      return adapter;
   }
   public DbDataAdapter GetAdapter(string text)
   {
      DbDataAdapter adapter = factory.CreateDataAdapter();
      adapter.SelectCommand = GetCommand(text);
      return adapter;
   }
   public DbParameter GetParameter(string parameterName, object value)
   {
      DbParameter parameter = factory.CreateParameter();
      parameter.ParameterName = parameterName;
      parameter.Value = value;
      return parameter;
   }
   /// <summary>
   /// OleDB gets one fragment and the other four providers share another; None throws.
   /// </summary>
   public string SQLModulo
   {
      get
      {
         switch (dataAccess)
         {
            case enumDataAccess.OleDB: return gb.dic(49128);
            case enumDataAccess.MSSQL:
            case enumDataAccess.MySQL:
            case enumDataAccess.SqlCE:
            case enumDataAccess.VistaDb: return gb.dic(49130);
            default: throw new NotSupportedException();
         }
      }
   }
   /// <summary>
   /// number is not read, and every supported provider gets the same fragment.
   /// </summary>
   public string SQLParamter(int number)
   {
      switch (dataAccess)
      {
         case enumDataAccess.OleDB: return gb.dic(49132);
         case enumDataAccess.MSSQL:
         case enumDataAccess.MySQL:
         case enumDataAccess.SqlCE:
         case enumDataAccess.VistaDb: return gb.dic(49132);
         default: throw new NotSupportedException();
      }
   }
   /// <summary>
   /// This member and the SqlText, SqlDecimal and SqlDate members below support only SqlCE and
   /// MySQL. MSSQL, OleDB, VistaDb and None throw.
   /// </summary>
   public string SqlBool
   {
      get
      {
         switch (dataAccess)
         {
            case enumDataAccess.SqlCE: return gb.dic(49138);
            case enumDataAccess.MySQL: return gb.dic(49142);
            default: throw new NotSupportedException();
         }
      }
   }
   public string SqlText
   {
      get
      {
         switch (dataAccess)
         {
            case enumDataAccess.SqlCE: return gb.dic(49091);
            case enumDataAccess.MySQL: return gb.dic(49093);
            default: throw new NotSupportedException();
         }
      }
   }
   public string SqlDecimal
   {
      get
      {
         switch (dataAccess)
         {
            case enumDataAccess.SqlCE: return gb.dic(49096);
            case enumDataAccess.MySQL: return gb.dic(49106);
            default: throw new NotSupportedException();
         }
      }
   }
   public string SqlDate
   {
      get
      {
         switch (dataAccess)
         {
            case enumDataAccess.SqlCE: return gb.dic(49116);
            case enumDataAccess.MySQL: return gb.dic(49067);
            default: throw new NotSupportedException();
         }
      }
   }
   /// <summary>
   /// MSSQL, SqlCE and VistaDb share one fragment, while OleDB and MySQL each have their own. The
   /// identity variant below groups the providers the same way.
   /// </summary>
   public string SQLAutoIncrement
   {
      get
      {
         switch (dataAccess)
         {
            case enumDataAccess.OleDB: return gb.dic(49033);
            case enumDataAccess.MSSQL:
            case enumDataAccess.SqlCE:
            case enumDataAccess.VistaDb: return gb.dic(49070);
            case enumDataAccess.MySQL: return gb.dic(49080);
            default: throw new NotSupportedException();
         }
      }
   }
   public string SQLIdentityAutoIncrement
   {
      get
      {
         switch (dataAccess)
         {
            case enumDataAccess.OleDB: return gb.dic(48731);
            case enumDataAccess.MSSQL:
            case enumDataAccess.SqlCE:
            case enumDataAccess.VistaDb: return gb.dic(49040);
            case enumDataAccess.MySQL: return gb.dic(48758);
            default: throw new NotSupportedException();
         }
      }
   }
   /// <summary>
   /// Wraps number between two fixed strings. OleDB and the MSSQL group produce identical text, and
   /// MySQL uses a different pair.
   /// </summary>
   public string SQLFix(string number)
   {
      switch (dataAccess)
      {
         case enumDataAccess.OleDB: return gb.dic(48683) + number + gb.dic(48686);
         case enumDataAccess.MSSQL:
         case enumDataAccess.SqlCE:
         case enumDataAccess.VistaDb: return gb.dic(48683) + number + gb.dic(48686);
         case enumDataAccess.MySQL: return gb.dic(48684) + number + gb.dic(48698);
         default: throw new NotSupportedException();
      }
   }
   /// <summary>
   /// Lists database names filtered by containsTable. MySQL does it in one query with the name
   /// lower-cased, MSSQL checks each database in turn, and other providers throw
   /// NotSupportedException.
   /// </summary>
   public string[] SQLGetDatabases(string containsTable)
   {
      if (dataAccess == enumDataAccess.MySQL)
      {
         DbDataAdapter adapter = GetAdapter(gb.dic(48868));
         adapter.SelectCommand.CommandText = gb.dic(48701) + containsTable.ToLower() + gb.dic(48847);
         DataSet dataSet = new DataSet();
         adapter.Fill(dataSet);
         // The first column of each row is taken as a string; a non-string value there throws
         // InvalidCastException.
         string[] names = new string[dataSet.Tables[0].Rows.Count];
         for (int i = 0; i < names.Length; i++)
            names[i] = (string)dataSet.Tables[0].Rows[i][0];
         return names;
      }
      else if (dataAccess == enumDataAccess.MSSQL)
      {
         DbDataAdapter adapter = GetAdapter(gb.dic(48868));
         adapter.SelectCommand.CommandText = gb.dic(48810);
         // A second command with its own connection, opened once and reused for every per-database
         // query below.
         DbCommand command = GetCommand(gb.dic(48868));
         DataSet dataSet = new DataSet();
         adapter.Fill(dataSet);
         command.Connection.Open();
         int count = 0;
         foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
         {
            try
            {
               // If this per-database command throws, that database is dropped and its count query
               // is skipped.
               command.CommandText = gb.dic(48793) + (string)row[0] + gb.dic(48796);
               command.ExecuteNonQuery();
            }
            catch (Exception)
            {
               // Rows from Fill are Unchanged, so Delete only marks them Deleted instead of
               // removing them, which keeps this foreach valid. The second loop skips them by
               // RowState.
               row.Delete();
               continue;
            }
            // containsTable is used as given here, not lower-cased as in the MySQL branch.
            command.CommandText = gb.dic(48482) + containsTable + gb.dic(48416);
            // The scalar must be a boxed int. Zero drops the database; any other value keeps it
            // and counts it.
            if ((int)command.ExecuteScalar() == 0)
               row.Delete();
            else
               count++;
         }
         command.Connection.Close();
         // count equals the number of rows left undeleted, so the array fits exactly; for example,
         // 5 databases with 2 dropped give an array of 3.
         string[] names = new string[count];
         int index = 0;
         foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
            if (row.RowState != DataRowState.Deleted)
               names[index++] = (string)row[0];
         return names;
      }
      throw new NotSupportedException();
   }
   /// <summary>
   /// Keeps dataAccess and factory in step.
   /// </summary>
   private void SetDataAccess(enumDataAccess da)
   {
      dataAccess = da;
      factory = GetFactory(da);
   }
   /// <summary>
   /// Stores the result in ConnString as well as returning it. For providers other than None, MSSQL
   /// and MySQL it yields a fixed value with no host or credentials.
   /// </summary>
   public string BuildConnectionString(DatabaseSettingsBasic settings, string databaseName)
   {
      switch (dataAccess)
      {
         case enumDataAccess.None:
         case enumDataAccess.MSSQL:
         case enumDataAccess.MySQL:
            {
               return ConnString = (gb.dic(48421) + settings.Host +
               gb.dic(48429) +
               ((databaseName == gb.dic(48868)) ? gb.dic(48868) : gb.dic(48435) + databaseName + gb.dic(48429)) +
               gb.dic(48441) + settings.User + gb.dic(48384) + settings.Password + gb.dic(48429));
            }
         default: return ConnString = gb.dic(48868);
      }
   }
   /// <summary>
   /// Unlike BuildConnectionString, this one always includes the database.
   /// </summary>
   private void BuildAsyncConnectionString(DatabaseSettingsAsync settings)
   {
      switch (dataAccess)
      {
         case enumDataAccess.None:
         case enumDataAccess.MSSQL:
         case enumDataAccess.MySQL:
            {
               ConnString = (gb.dic(48397) + settings.Host +
               gb.dic(48405) + settings.Database + gb.dic(48610) + settings.User + gb.dic(48616) + settings.Password +
               gb.dic(48629) + (settings.CompressSql ? gb.dic(48635) : gb.dic(48868)) +
               ((settings.Timeout > 0) ? gb.dic(48589) + settings.Timeout.ToString() + gb.dic(48629) : gb.dic(48868)));
               break;
            }
         default:
            {
               ConnString = "";
               break;
            }
      }
   }
   /// <summary>
   /// Looks providers up by invariant name in DbProviderFactories. VistaDb and None throw
   /// NotSupportedException, so constructors given them fail before any connection string is built.
   /// </summary>
   public static DbProviderFactory GetFactory(enumDataAccess da)
   {
      switch (da)
      {
         case enumDataAccess.MSSQL: return System.Data.Common.DbProviderFactories.GetFactory(gb.dic(48548));
         case enumDataAccess.OleDB: return System.Data.Common.DbProviderFactories.GetFactory(gb.dic(48574));
         case enumDataAccess.MySQL: return System.Data.Common.DbProviderFactories.GetFactory(gb.dic(48524));
         case enumDataAccess.SqlCE: return System.Data.Common.DbProviderFactories.GetFactory(gb.dic(48229));
         default: throw new NotSupportedException();
      }
   }
   public static DataTable GetFactories()
   {
      return System.Data.Common.DbProviderFactories.GetFactoryClasses();
   }
   /// <summary>
   /// Runs the pair on a fresh connection that is opened here and closed afterwards.
   /// </summary>
   public void UpdateOrInsert(string updateCommand, string insertCommand)
   {
      DbCommand command = GetCommand(gb.dic(48868));
      command.Connection.Open();
      UpdateOrInsert(command, updateCommand, insertCommand);
      command.Connection.Close();
   }
   /// <summary>
   /// The command's connection must already be open. The insert runs only when the update affects
   /// zero rows: 1 row updated means no insert, while 0 means the insert runs.
   /// </summary>
   public void UpdateOrInsert(DbCommand command, string updateCommand, string insertCommand)
   {
      command.CommandText = updateCommand;
      if (command.ExecuteNonQuery() == 0)
      {
         command.CommandText = insertCommand;
         command.ExecuteNonQuery();
      }
   }
   /// <summary>
   /// None is 0, the default value of the dataAccess field.
   /// </summary>
   public enum enumDataAccess : int
   {
      None,
      OleDB,
      MSSQL,
      MySQL,
      SqlCE,
      VistaDb
   }
}
