using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using evdaro.Database;
using evdaro.Localization;
using Xunit;

namespace QuariRex.Tests
{
    // Against the MariaDB that .ci/run starts on 127.0.0.1 (databases quarirex_test and quarirex_test2, user quarirex).
    public class DatabaseTests
    {
        // The program registers the provider in App.config. The tests run in the test host's AppDomain (xunit.runner.json),
        // whose config is the host's, so the same line goes into Mono's provider table here.
        static DatabaseTests()
        {
            DbProviderFactories.GetFactoryClasses();
            var providers = (DataTable)typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            providers.Rows.Add("MySqlConnector", "ADO.NET provider for MySQL and MariaDB", "MySql.Data.MySqlClient", "MySqlConnector.MySqlConnectorFactory, MySqlConnector");
        }

        static readonly DatabaseSettingsBasic Server = new DatabaseSettingsBasic { Host = "127.0.0.1", User = "quarirex", Password = "quarirex" };

        static DataAbstraction Db(string database = "quarirex_test") => new DataAbstraction(DataAbstraction.enumDataAccess.MySQL, Server, database);

        static void Run(DataAbstraction da, params string[] sql)
        {
            var command = da.GetCommand("");
            command.Connection.Open();
            foreach (var s in sql)
            {
                command.CommandText = s;
                command.ExecuteNonQuery();
            }
            command.Connection.Close();
        }

        static DataTable Select(DataAbstraction da, string sql)
        {
            var table = new DataTable();
            da.GetAdapter(sql).Fill(table);
            return table;
        }

        static void WaitFor(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
                Thread.Sleep(10);
            Assert.True(done());
        }

        [Fact]
        public void DataAbstractionCreatesUpdatesOrInsertsAndFindsTheDatabase()
        {
            var da = Db();
            Assert.Equal("Server=127.0.0.1;Database=quarirex_test;User ID=quarirex;Password=quarirex;", da.ConnString);
            Run(da, "DROP TABLE IF EXISTS da_results",
                $"CREATE TABLE da_results (ID {da.SQLIdentityAutoIncrement}, Name {da.SqlText}, Points {da.SqlDecimal}, Done {da.SqlBool}, At {da.SqlDate})");
            da.UpdateOrInsert("UPDATE da_results SET Points = 2 WHERE Name = 'Anna'", "INSERT INTO da_results (Name, Points) VALUES ('Anna', 1)");
            da.UpdateOrInsert("UPDATE da_results SET Points = 2.5 WHERE Name = 'Anna'", "INSERT INTO da_results (Name, Points) VALUES ('Anna', 1)");
            var rows = Select(da, $"SELECT ID, Points, {da.SQLFix("Points")} FROM da_results").Rows;
            Assert.Single(rows);
            Assert.Equal(2.5m, rows[0][1]);
            Assert.Equal(2m, Convert.ToDecimal(rows[0][2]));
            Assert.Equal(new[] { "quarirex_test" }, da.SQLGetDatabases("DA_Results"));
        }

        [Fact]
        public void AsyncDatabasesSendBatchesAndReportAFailure()
        {
            var names = new[] { "quarirex_test", "quarirex_test2" };
            foreach (var database in names)
                Run(Db(database), "DROP TABLE IF EXISTS async_times", "CREATE TABLE async_times (Bib INT)");
            var sent = new List<string>();
            var failed = new List<Exception>();
            var dbs = new AsyncDatabases(names.Select(name => new DatabaseSettingsAsync { Host = "127.0.0.1", User = "quarirex", Password = "quarirex", Database = name }).ToArray(), null, true);
            dbs.StatementsSentSuccessfully += (db, info) => { lock (sent) sent.Add(db.ToString()); };
            dbs.StatementsSendFailed += (db, ex, info) => { lock (failed) failed.Add(ex); };
            dbs.ExecuteSql("INSERT INTO async_times VALUES (1)");
            WaitFor(() => sent.Count == 2);
            dbs.ExecuteSql(2, "INSERT INTO async_times VALUES (2)");
            WaitFor(() => sent.Count == 4 || failed.Count > 0);
            dbs.ExecuteSql("INSERT INTO no_such_table VALUES (3)");
            WaitFor(() => failed.Count == 2);
            dbs.Stop();
            Assert.Equal(new[] { "127.0.0.1-quarirex_test", "127.0.0.1-quarirex_test2" }, sent.Distinct().OrderBy(s => s));
            Assert.Equal(4, sent.Count);
            Assert.All(failed, ex => Assert.Contains("no_such_table", ex.Message));
            foreach (var database in names)
                Assert.Equal(2L, Select(Db(database), "SELECT COUNT(*) FROM async_times").Rows[0][0]);
        }

        [Fact]
        public void AsyncDatabaseStartFailsWithoutTheProvider()
        {
            var providers = (DataTable)typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var row = providers.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["InvariantName"] == "MySql.Data.MySqlClient");
            var values = row.ItemArray;
            // as on a machine whose config does not register the provider
            providers.Rows.Remove(row);
            try
            {
                Assert.ThrowsAny<Exception>(() => new AsyncDatabase(new DatabaseSettingsAsync { Host = "127.0.0.1", User = "quarirex", Password = "quarirex", Database = "quarirex_test" }, true));
            }
            finally { providers.Rows.Add(values); }
        }

        [Fact]
        public void DatabaseSettingsTextLeavesOutThePassword()
        {
            var settings = new DatabaseSettingsAsync { Host = "127.0.0.1", User = "quarirex", Password = "Secret77", Database = "quarirex_test" };
            Assert.Contains("quarirex", settings.ToString());
            Assert.DoesNotContain("Secret77", settings.ToString());
        }

#pragma warning disable CS0612
        class BatchCommunication : AsyncMultipleDatabaseCommunication
        {
            public BatchCommunication(Form form, AsyncMultipleDatabaseSettings settings) : base(form, new[] { settings }) { }
            public void Execute(string command) { ExecuteNonQuery(command); }
        }

        [Fact]
        public void AsyncMultipleDatabaseRunsACommandWithoutASuccessHandler()
        {
            Run(Db(), "DROP TABLE IF EXISTS multiple_times", "CREATE TABLE multiple_times (Bib INT)");
            using (var form = new Form())
            {
                // the events are raised through the form's handle
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                var failed = new List<Exception>();
                var communication = new BatchCommunication(form, new AsyncMultipleDatabaseSettings { Provider = "MySql.Data.MySqlClient", ConnectionString = Db().ConnString, SeperateCommands = true });
                communication.DBCommandException += (host, command, ex) => failed.Add(ex);
                communication.Execute("INSERT INTO multiple_times VALUES (1)");
                var db = communication.databases[0];
                WaitFor(() => { Application.DoEvents(); return Select(Db(), "SELECT COUNT(*) FROM multiple_times").Rows[0][0].Equals(1L); });
                // the worker holds the database until it has reported
                WaitFor(() => { Application.DoEvents(); if (!Monitor.TryEnter(db)) return false; Monitor.Exit(db); return true; });
                Assert.Empty(failed);
            }
        }
#pragma warning restore CS0612

        [Fact]
        public void DataRowAndDataConversionsReadValuesAndNullsAsDefaults()
        {
            var da = Db();
            Run(da, "DROP TABLE IF EXISTS reader_values",
                $"CREATE TABLE reader_values (Name {da.SqlText}, Bib INT, Points {da.SqlDecimal}, Done {da.SqlBool}, At {da.SqlDate})",
                "INSERT INTO reader_values VALUES ('Anna', 40000, 1.5, 1, '2024-05-06 07:08:09'), (NULL, NULL, NULL, NULL, NULL)");
            var rows = Select(da, "SELECT * FROM reader_values").Rows;
            var full = new evdaro.Database.DataRow(rows[0]);
            var empty = new evdaro.Database.DataRow(rows[1]);
            Assert.Equal(("Anna", 40000, 1.5m, true, new DateTime(2024, 5, 6, 7, 8, 9)), (full.GetString("Name"), full.GetInt("Bib"), full.GetDecimal("Points"), full.GetBool("Done"), full.GetDate("At")));
            Assert.Equal(("", 0, 0m, false, new DateTime(1900, 1, 1), "-"), (empty.GetString("Name"), empty.GetInt("Bib"), empty.GetDecimal("Points"), empty.GetBool("Done"), empty.GetDate("At"), empty["Name", "-"]));

            var command = da.GetCommand("SELECT * FROM reader_values");
            command.Connection.Open();
            using (var reader = command.ExecuteReader())
            {
                reader.Read();
                Assert.Equal(("Anna", 40000, true, "40000"), (DataConversions.GetString(reader, "Name"), DataConversions.GetInt(reader, "Bib"), DataConversions.GetBool(reader, "Done"), DataConversions.GetBack(reader["Bib"])));
                reader.Read();
                Assert.Equal(("", 0, false, "NULL"), (DataConversions.GetString(reader, "Name"), DataConversions.GetInt(reader, "Bib"), DataConversions.GetBool(reader, "Done"), DataConversions.GetBack(reader["Bib"])));
            }
            command.Connection.Close();
        }

        [Fact]
        public void DBLocalizationGivesGermanOrEnglishTextAndNamesAMissingKey()
        {
            var da = Db();
            Run(da, "DROP TABLE IF EXISTS LNG", "CREATE TABLE LNG (Name VARCHAR(50), DE TEXT, EN TEXT)",
                "INSERT INTO LNG VALUES ('Start', 'Start von $1', 'Start of #1'), ('Finish', 'Ziel', 'Finish')");
            var culture = Thread.CurrentThread.CurrentUICulture;
            var connection = da.GetConnection();
            var lng = new DBLocalization(connection, da.GetCommand("", connection), evdaro.Localization.Localization.enumLanguage.German, evdaro.Localization.Localization.enumLanguage.English);
            Thread.CurrentThread.CurrentUICulture = culture;
            Assert.Equal("Start von Anna", lng.GetString("Start", "Anna"));
            Assert.Equal("Start of Anna", lng.GetStringPrintOuts("Start", "Anna"));
            Assert.Equal("Start von {Anna}", lng.GetString("Start", "{Anna}"));
            Assert.Equal("Ziel", lng.GetString("Finish"));
            Assert.Equal("Lap NOT FOUND", lng.GetString("Lap"));
        }

        [Fact]
        public void DatabaseProvidersDialogListsTheRegisteredProviders()
        {
            var dialog = new DatabaseProviders();
            var providers = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                providers.AddRange(dialog.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells["InvariantName"].Value));
                // closes the dialog, or the MessageBox that a failing load shows
                foreach (var form in Application.OpenForms.Cast<Form>().Where(form => !form.InvokeRequired).ToArray())
                    form.Close();
            };
            timer.Start();
            dialog.ShowDialog();
            Assert.Contains("MySql.Data.MySqlClient", providers);
            Assert.Equal(DockStyle.Fill, dialog.Controls[0].Dock);
        }
    }
}
