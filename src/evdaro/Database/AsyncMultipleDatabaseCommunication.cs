/*
 * Holds connection settings for several databases and sends one non-query command to every one of
 * them, on a separate background thread per database or on the caller's thread. ExecuteNonQuery
 * stamps a single start time and hands it to each database. Background threads lock the database
 * object. They report each outcome through the success or exception event, called via Form.Invoke
 * and only when the form has a handle and a handler is attached. ImageUpload is a plain holder for
 * SQL text, bytes and a parameter.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;

namespace evdaro.Database;
[System.Serializable]
[Obsolete]
public class AsyncMultipleDatabaseSettings
{
   private string host = gb.dic(48868);
   private string database = gb.dic(48868);
   private string user = gb.dic(48868);
   private string password = gb.dic(48868);
   private string provider = gb.dic(48868);
   private string connectionStringSuffix = gb.dic(48868);
   private string connectionString = gb.dic(48868);
   /// <summary>
   /// Defaults to true, so a new settings object sends its commands on a background thread unless
   /// this is turned off.
   /// </summary>
   private bool executeAsync = true;
   /// <summary>
   /// When false, the background path sends the whole text as one command placed between two fixed
   /// strings instead of splitting it.
   /// </summary>
   private bool seperateCommands = false;
   public string Host
   {
      get { return host; }
      set { host = value; }
   }
   public string Database
   {
      get { return database; }
      set { database = value; }
   }
   public string User
   {
      get { return user; }
      set { user = value; }
   }
   public string Password
   {
      get { return password; }
      set { password = value; }
   }
   public string Provider
   {
      get { return provider; }
      set { provider = value; }
   }
   public string ConnectionStringSuffix
   {
      get { return connectionStringSuffix; }
      set { connectionStringSuffix = value; }
   }
   public string ConnectionString
   {
      get { return connectionString; }
      set { connectionString = value; }
   }
   public bool ExecuteAsync
   {
      get { return executeAsync; }
      set { executeAsync = value; }
   }
   public bool SeperateCommands
   {
      get { return seperateCommands; }
      set { seperateCommands = value; }
   }
   public override string ToString()
   {
      return Host + gb.dic(48948) + User;
   }
}
[Obsolete]
public class AsyncMultipleDatabaseCommunication
{
   private Form form;
   public AsyncMultipleDatabase[] databases;
   public event DBCommandExceptionEventHandler DBCommandException;
   public event DBCommandSuccessEventHandler DBCommandSuccess;
   /// <summary>
   /// Builds one AsyncMultipleDatabase per settings entry, in the same order. frm is kept only for
   /// the IsHandleCreated checks and the Invoke calls that raise events.
   /// </summary>
   public AsyncMultipleDatabaseCommunication(Form frm, AsyncMultipleDatabaseSettings[] dbSettings)
   {
      this.form = frm;
      this.databases = new AsyncMultipleDatabase[dbSettings.Length];
      int index = 0;
      foreach (AsyncMultipleDatabaseSettings settings in dbSettings)
         this.databases[index++] = new AsyncMultipleDatabase(settings);
   }
   protected void ExecuteNonQuery(string command)
   {
      // One timestamp serves all databases, so every reported duration is measured from the same
      // moment and includes thread start-up.
      DateTime now = DateTime.Now;
      foreach (AsyncMultipleDatabase db in databases)
         this.ExecuteNonQuery(command, db, now);
   }
   protected void ExecuteNonQuery(string command, AsyncMultipleDatabase db, DateTime now)
   {
      if (db.Settings.ExecuteAsync)
      {
         new System.Threading.Thread(this.ExecuteInBackground) { Name = gb.dic(48952) + db.Settings.Host, IsBackground = true }.Start(new object[] { db, command, now });
         return;
      }
      // The synchronous path runs the whole text as one command on the caller's thread. It ignores
      // SeperateCommands, raises no events and lets exceptions reach the caller.
      db.dbCommand.CommandText = command;
      if (db.dbConnection.State == System.Data.ConnectionState.Closed)
         db.dbConnection.Open();
      db.dbCommand.ExecuteNonQuery();
      db.dbConnection.Close();
   }
   private void ExecuteInBackground(object state)
   {
      // This order must match the array built in ExecuteNonQuery: database, command text, start
      // time.
      object[] args = (object[])state;
      AsyncMultipleDatabase db = (AsyncMultipleDatabase)args[0];
      string command = (string)args[1];
      DateTime start = (DateTime)args[2];
      // Locking the database object makes background commands for the same database run one after
      // another instead of sharing its connection and command at once.
      lock (db)
      {
         try
         {
            if (db.dbConnection.State == System.Data.ConnectionState.Closed)
               db.dbConnection.Open();
            if (db.Settings.SeperateCommands)
            {
               string[] commands = command.Split(new string[] { gb.dic(48911) }, StringSplitOptions.None);
               for (int i = 0; i < commands.Length; i++)
               {
                  db.dbCommand.CommandText = commands[i];
                  db.dbCommand.ExecuteNonQuery();
                  // This is raised once per piece, and each duration is measured from the shared
                  // start time, so later pieces report larger values. Invoke blocks this thread
                  // until the UI handler returns.
                  if (form.IsHandleCreated && DBCommandSuccess != null)
                     form.Invoke(DBCommandSuccess, db.Settings.Host, commands[i], DateTime.Now.Subtract(start));
               }
               db.dbConnection.Close();
            }
            else
            {
               db.dbCommand.CommandText = gb.dic(48909) + command + gb.dic(49122);
               db.dbCommand.ExecuteNonQuery();
               db.dbConnection.Close();
               if (form.IsHandleCreated && DBCommandSuccess != null)
                  form.Invoke(DBCommandSuccess, db.Settings.Host, command, DateTime.Now.Subtract(start));
            }
         }
         catch (Exception ex)
         {
            // Reports the full original text even when only one piece failed. With no handle or no
            // handler, the exception is dropped.
            if (form.IsHandleCreated && DBCommandException != null)
               form.Invoke(DBCommandException, db.Settings.Host, command, ex);
         }
      }
   }
}
public class ImageUpload
{
   public string Sql;
   public byte[] Bytes;
   public DbParameter Parameter;
   public ImageUpload(string sql, byte[] bytes, DbParameter parameter)
   {
      Sql = sql;
      Bytes = bytes;
      Parameter = parameter;
   }
}
