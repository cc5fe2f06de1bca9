/*
 * Queues SQL work in memory and sends it to databases on background threads, so callers never wait
 * for the server. AsyncDatabase owns one DataAbstraction and two worker threads. One worker drains
 * a command queue and three numbered string queues inside one transaction per pass. The other
 * sends queued ImageUpload rows one at a time. Items can be queued before Start and go out once
 * the workers run, while enqueue calls are ignored whenever settings.Active is false.
 * AsyncDatabases passes each call on to a list of AsyncDatabase instances and re-raises their
 * success and failure events, marshalled through an ISynchronizeInvoke when one is given.
 */
using evdaro.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Windows;

namespace evdaro.Database
{
    /// <summary>
    /// One target database with its own queues and two worker threads; callers fill the queues from
    /// any thread and the workers drain them, and each Enqueue and Dequeue holds the lock of that
    /// queue object.
    /// </summary>
    public class AsyncDatabase
    {
        /// <summary>
        /// Prepared commands; the worker copies their text and parameters onto the shared dbCommand
        /// rather than running them directly.
        /// </summary>
        private Queue<DbCommand> queueMain = new Queue<DbCommand>();
        /// <summary>
        /// queue1 to queue3 hold raw SQL text; ExecuteSql(string) targets queue1, and each worker
        /// pass takes at most one entry from each, in the order 1, 2, 3.
        /// </summary>
        private Queue<string> queue1 = new Queue<string>();

        private Queue<string> queue2 = new Queue<string>();

        private Queue<string> queue3 = new Queue<string>();

        private Queue<ImageUpload> queueImage = new Queue<ImageUpload>();

        /// <summary>
        /// Active is checked both when enqueuing and on every worker pass, so clearing it pauses
        /// sending without stopping the threads, and already queued items wait.
        /// </summary>
        public DatabaseSettingsAsync settings;

        private Thread queueWorker;

        private Thread queueImageWorker;

        /// <summary>
        /// Shared by both workers and reset at the start of each pass; GetDatabaseStatus reads
        /// IsRunning to report how long the current send has taken.
        /// </summary>
        public System.Diagnostics.Stopwatch Stopwatch = new System.Diagnostics.Stopwatch();

        private System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Assigned only in Start, and both CreateCommand methods use it, so they need Start to
        /// have run first.
        /// </summary>
        internal DataAbstraction da;

        /// <summary>
        /// Reused for every statement of the general worker, whose pass opens and closes its
        /// Connection once.
        /// </summary>
        public DbCommand dbCommand;

        /// <summary>
        /// Separate command for the image worker, so the two threads never share CommandText or
        /// Parameters.
        /// </summary>
        private DbCommand imageCommand;

        public delegate void StatementsSentSuccessfullyEventHandler(AsyncDatabase db, string info);

        public delegate void StatementsSendFailedEventHandler(AsyncDatabase db, Exception ex, string info);

        /// <summary>
        /// Format is main:1:2:3, so 0:5:0:2 means an empty command queue, five statements in queue1
        /// and two in queue3; the image queue is not counted.
        /// </summary>
        public string QueueStatistics => queueMain.Count.ToString() + ":" + queue1.Count.ToString() + ":" + queue2.Count.ToString() + ":" + queue3.Count.ToString();

        public int MainQueueCount => queueMain.Count;

        public AsyncDatabase(DatabaseSettingsAsync settings, bool startNow)
        {
            this.settings = settings;
            if (startNow)
            {
                Start();
            }
        }

        public override string ToString()
        {
            return settings.Host + '-' + settings.Database;
        }

        /// <summary>
        /// A second call after a successful start returns at once because queueWorker is set. The
        /// order is DataAbstraction for MySQL, then both commands, then both threads, which are
        /// background threads and do not keep the process alive. If creation throws, da and
        /// dbCommand are reset and the exception is rethrown.
        /// </summary>
        public void Start()
        {
            if (queueWorker != null)
            {
                return;
            }
            try
            {
                da = new DataAbstraction(DataAbstraction.enumDataAccess.MySQL, settings);
                dbCommand = da.GetCommand("");
                imageCommand = da.GetCommand("");
                queueWorker = new Thread(QueueWorker_DoWork)
                {
                    IsBackground = true,
                    Name = "Database" + settings?.ToString()
                };
                queueWorker.Start();
                queueImageWorker = new Thread(QueueImageWorker_DoWork)
                {
                    IsBackground = true,
                    Name = "DatabaseImage" + settings?.ToString()
                };
                queueImageWorker.Start();
            }
            catch (Exception)
            {
                da = null;
                dbCommand = null;
                throw;
            }
        }

        /// <summary>
        /// Does nothing when not started. Otherwise it aborts both workers, which leave their loops
        /// on ThreadAbortException, then drops pending image and numbered-queue entries, while
        /// queueMain keeps its commands; with queueWorker null again, a later Start builds a fresh
        /// DataAbstraction and threads.
        /// </summary>
        public void Stop()
        {
            if (queueWorker != null)
            {
                queueWorker.Abort();
                queueWorker = null;
                queueImageWorker.Abort();
                queueImageWorker = null;
                queueImage.Clear();
                queue1.Clear();
                queue2.Clear();
                queue3.Clear();
            }
        }

        /// <summary>
        /// Only queued while Active, otherwise the upload is dropped rather than kept for later.
        /// </summary>
        public void ExecuteImageSql(ImageUpload imageUpload)
        {
            if (settings.Active)
            {
                lock (queueImage)
                {
                    queueImage.Enqueue(imageUpload);
                }
            }
        }

        /// <summary>
        /// The command reference itself is queued, so changing it before the worker copies it
        /// changes what is sent.
        /// </summary>
        public void ExecuteSql(DbCommand command)
        {
            if (settings.Active)
            {
                lock (queueMain)
                {
                    queueMain.Enqueue(command);
                }
            }
        }

        public void ExecuteSql(string sql)
        {
            ExecuteSql(1, sql);
        }

        /// <summary>
        /// queueNr 1 to 3 selects a string queue; any other number, including 0, drops the
        /// statement without notice.
        /// </summary>
        public void ExecuteSql(int queueNr, string sql)
        {
            if (settings.Active)
            {
                switch (queueNr)
                {
                    case 1:
                        lock (queue1)
                        {
                            queue1.Enqueue(sql);
                        }
                        break;
                    case 2:
                        lock (queue2)
                        {
                            queue2.Enqueue(sql);
                        }
                        break;
                    case 3:
                        lock (queue3)
                        {
                            queue3.Enqueue(sql);
                        }
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Here 0 selects queueMain, unlike ExecuteSql where 0 is ignored; other numbers do
        /// nothing.
        /// </summary>
        public void ClearQueue(int queueNr)
        {
            switch (queueNr)
            {
                case 0:
                    queueMain.Clear();
                    break;
                case 1:
                    queue1.Clear();
                    break;
                case 2:
                    queue2.Clear();
                    break;
                case 3:
                    queue3.Clear();
                    break;
                default:
                    break;

            }
        }

        public void ClearImageQueue()
        {
            queueImage.Clear();
        }

        public event StatementsSentSuccessfullyEventHandler StatementsSentSuccessfully;

        public event StatementsSendFailedEventHandler StatementsSendFailed;

        /// <summary>
        /// Polls roughly every millisecond. A pass with work opens the connection if closed, starts
        /// a transaction, runs at most one item from each queue in the order main, 1, 2, 3, commits
        /// and closes, so one pass sends between one and four statements.
        /// </summary>
        private void QueueWorker_DoWork()
        {
            while (true)
            {
                try
                {
                    if (settings.Active && (queueMain.Count > 0 || queue1.Count > 0 || queue2.Count > 0 || queue3.Count > 0))
                    {
                        Stopwatch.Reset();
                        Stopwatch.Start();
                        if (dbCommand.Connection.State == ConnectionState.Closed)
                        {
                            dbCommand.Connection.Open();
                        }
                        // Without this, parameters from an earlier command-queue item would be
                        // sent again with the next text.
                        dbCommand.Parameters.Clear();
                        DbTransaction trans = dbCommand.Connection.BeginTransaction();
                        dbCommand.Transaction = trans;
                        if (queueMain.Count > 0)
                        {
                            DbCommand cmd;
                            lock (queueMain)
                            {
                                cmd = queueMain.Dequeue();
                            }
                            // Only the text and parameters come from the queued command; its own
                            // connection and transaction play no part.
                            dbCommand.CommandText = cmd.CommandText;
                            foreach (DbParameter p in cmd.Parameters)
                            {
                                dbCommand.Parameters.Add(p);
                            }
                            dbCommand.ExecuteNonQuery();
                        }

                        if (queue1.Count > 0)
                        {
                            lock (queue1)
                            {
                                dbCommand.CommandText = queue1.Dequeue();
                            }
                            dbCommand.ExecuteNonQuery();
                        }

                        if (queue2.Count > 0)
                        {
                            lock (queue2)
                            {
                                dbCommand.CommandText = queue2.Dequeue();
                            }
                            dbCommand.ExecuteNonQuery();
                        }

                        if (queue3.Count > 0)
                        {
                            lock (queue3)
                            {
                                dbCommand.CommandText = queue3.Dequeue();
                            }
                            dbCommand.ExecuteNonQuery();
                        }
                        trans.Commit();
                        dbCommand.Connection.Close();
                        Stopwatch.Stop();
                        TimeSpan ts = Stopwatch.Elapsed;
                        float timePassed = (float)ts.TotalMilliseconds;
                        // Milliseconds prints three digits above 99, so 1.234 s shows as 00:01.234
                        // and 1.007 s as 00:01.07.
                        string timer = $"{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds:00}";
                        // Uses only the length of the last statement run in this pass over the
                        // whole pass time; 5000 characters in 250 ms gives 5 / 0.25 = 20, shown as
                        // 20 Kb/s.
                        float charsPerSec = dbCommand.CommandText.Length / 1000f / (timePassed / 1000f);
                        StatementsSentSuccessfully?.Invoke(this, timer + " - " + charsPerSec.ToString("0") + " Kb/s");
                    }
                    // Short pause keeps the loop from spinning at full CPU while the queues are
                    // empty.
                    Thread.Sleep(1);
                }
                catch (ThreadAbortException)
                {
                    // Abort from Stop lands here, and breaking out ends the thread.
                    break;
                }
                catch (Exception exp)
                {
                    // On any other error, the failure event gets the time and rate so far, queue1
                    // to queue3 are emptied, the connection is closed and the worker waits one
                    // second; queueMain keeps its remaining commands, and an item already taken
                    // from it is not retried.
                    Stopwatch.Stop();
                    float timePassed2 = Stopwatch.ElapsedMilliseconds;
                    float charsPerSec2 = dbCommand.CommandText.Length / 1000f / (timePassed2 / 1000f);
                    StatementsSendFailed?.Invoke(this, exp, $"{timePassed2:0} ms - {charsPerSec2:0} Kb/s");
                    lock (queue1)
                    {
                        queue1.Clear();
                    }
                    lock (queue2)
                    {
                        queue2.Clear();
                    }
                    lock (queue3)
                    {
                        queue3.Clear();
                    }
                    // Close may throw on a broken connection; that is swallowed so the loop keeps
                    // running.
                    try
                    {
                        dbCommand.Connection.Close();
                    }
                    catch
                    {
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Sends one ImageUpload per pass on imageCommand, opening and closing the connection
        /// around each. A failure raises StatementsSendFailed with empty info, the upload is not
        /// requeued, and the loop goes on after its 1 ms pause.
        /// </summary>
        private void QueueImageWorker_DoWork()
        {
            while (true)
            {
                try
                {
                    if (settings.Active && queueImage.Count > 0)
                    {
                        Stopwatch.Reset();
                        Stopwatch.Start();
                        ImageUpload imageUpload;
                        lock (queueImage)
                        {
                            imageUpload = queueImage.Dequeue();
                        }
                        if (imageCommand.Connection.State == ConnectionState.Closed)
                        {
                            imageCommand.Connection.Open();
                        }
                        imageCommand.CommandText = imageUpload.Sql;
                        imageCommand.Parameters.Clear();
                        // The upload's own parameter object receives the bytes and is added, so
                        // its name has to match the one used in imageUpload.Sql for the bytes to
                        // bind.
                        imageUpload.Parameter.Value = imageUpload.Bytes;
                        imageUpload.Parameter.Direction = ParameterDirection.Input;
                        imageUpload.Parameter.IsNullable = false;
                        imageCommand.Parameters.Add(imageUpload.Parameter);
                        imageCommand.ExecuteNonQuery();
                        imageCommand.Connection.Close();
                        Stopwatch.Stop();
                        float timePassed = Stopwatch.ElapsedMilliseconds;
                        // The rate is based on the SQL text length, not on the size of the image
                        // bytes.
                        float charsPerSec = imageCommand.CommandText.Length / 1000f / (timePassed / 1000f);
                        StatementsSentSuccessfully?.Invoke(this, "ImageUpload " + timePassed.ToString("0.0") + "ms - " + charsPerSec.ToString("0.0") + "Kb/s");
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception exp)
                {
                    StatementsSendFailed?.Invoke(this, exp, "");
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Counts only queue1 to queue3, leaving queueMain and the image queue out of the status
        /// total.
        /// </summary>
        internal int GetRemainingCountInQueues()
        {
            return queue1.Count + queue2.Count + queue3.Count;
        }

        /// <summary>
        /// Returns a new command from da without queuing it, which needs Start to have run.
        /// </summary>
        public DbCommand CreateCommand()
        {
            return da.GetCommand("");
        }

        /// <summary>
        /// Creates the parameter from command but leaves adding it to command.Parameters to the
        /// caller, unlike AsyncDatabases.CreateParameter.
        /// </summary>
        public DbParameter CreateParameter(DbCommand command, string name, object value)
        {
            DbParameter p = command.CreateParameter();
            p.ParameterName = name;
            p.Value = value;
            return p;
        }
    }

    /// <summary>
    /// Sends the same work to several AsyncDatabase instances; every enqueue and clear call goes to
    /// each database in list order, and the same object reference is queued in each.
    /// </summary>
    public class AsyncDatabases
    {
        public List<AsyncDatabase> databases;

        /// <summary>
        /// When set and InvokeRequired is true, events from worker threads go through Invoke, which
        /// blocks the worker until the handler returns.
        /// </summary>
        private ISynchronizeInvoke wrapper;

        public delegate void StatementsSentSuccessfullyEventHandler(AsyncDatabase db, string info);

        public delegate void StatementsSendFailedEventHandler(AsyncDatabase db, Exception ex, string info);

        public AsyncDatabases(DatabaseSettingsAsync[] settings, ISynchronizeInvoke wrapper, bool startNow)
        {
            this.wrapper = wrapper;
            databases = new List<AsyncDatabase>();
            SetDatabases(settings, startNow);
        }

        /// <summary>
        /// Old databases are unsubscribed before Stop, so their workers cannot raise events here
        /// after the list is replaced. New ones are built stopped and subscribed, and they start
        /// only after all are in the list.
        /// </summary>
        public void SetDatabases(IList<DatabaseSettingsAsync> settings, bool startNow)
        {
            foreach (AsyncDatabase db in databases)
            {
                db.StatementsSentSuccessfully -= Db_StatementSentSuccessfully;
                db.StatementsSendFailed -= Db_StatementsSendFailed;
                db.Stop();
            }
            databases.Clear();
            foreach (DatabaseSettingsAsync database in settings)
            {
                AsyncDatabase db = new AsyncDatabase(database, false);
                db.StatementsSentSuccessfully += Db_StatementSentSuccessfully;
                db.StatementsSendFailed += Db_StatementsSendFailed;
                databases.Add(db);
            }
            if (startNow)
            {
                foreach (AsyncDatabase db2 in databases)
                {
                    db2.Start();
                }
            }
        }

        private void Db_StatementsSendFailed(AsyncDatabase db, Exception ex, string info)
        {
            OnStatementsSendFailed(db, ex, info);
        }

        private void Db_StatementSentSuccessfully(AsyncDatabase db, string info)
        {
            OnStatementSentSuccessfully(db, info);
        }

        public void Start()
        {
            foreach (AsyncDatabase db in databases)
            {
                db.Start();
            }
        }

        public void Stop()
        {
            foreach (AsyncDatabase db in databases)
            {
                db.Stop();
            }
        }

        public void ExecuteImageSql(ImageUpload imageUpload)
        {
            foreach (AsyncDatabase db in databases)
            {
                db.ExecuteImageSql(imageUpload);
            }
        }

        public void ExecuteSql(DbCommand command)
        {
            foreach (AsyncDatabase db in databases)
            {
                db.ExecuteSql(command);
            }
        }

        public void ExecuteSql(string sql)
        {
            foreach (AsyncDatabase db in databases)
            {
                db.ExecuteSql(sql);
            }
        }

        public void ExecuteSql(int queueNr, string sql)
        {
            foreach (AsyncDatabase db in databases)
            {
                db.ExecuteSql(queueNr, sql);
            }
        }

        public void ClearImageQueue()
        {
            foreach (AsyncDatabase db in databases)
            {
                db.ClearImageQueue();
            }
        }

        public void ClearQueues(int queueNr)
        {
            foreach (AsyncDatabase db in databases)
            {
                db.ClearQueue(queueNr);
            }
        }

        public event StatementsSentSuccessfullyEventHandler StatementsSentSuccessfully;

        public virtual void OnStatementSentSuccessfully(AsyncDatabase db, string info)
        {
            // Copying the handler to a local keeps an unsubscribe on another thread, between the
            // null check and the call, from causing a null reference.
            StatementsSentSuccessfullyEventHandler sEHandler = StatementsSentSuccessfully;
            if (sEHandler == null)
            {
                return;
            }
            if (wrapper != null && wrapper.InvokeRequired)
            {
                wrapper.Invoke(sEHandler, new object[2]
                {
                db,
                info
                });
            }
            else
            {
                sEHandler(db, info);
            }
        }

        public event StatementsSendFailedEventHandler StatementsSendFailed;

        public virtual void OnStatementsSendFailed(AsyncDatabase db, Exception ex, string info)
        {
            StatementsSendFailedEventHandler sEHandler = StatementsSendFailed;
            if (sEHandler == null)
            {
                return;
            }
            if (wrapper != null && wrapper.InvokeRequired)
            {
                wrapper.Invoke(sEHandler, new object[3]
                {
                db,
                ex,
                info
                });
            }
            else
            {
                sEHandler(db, ex, info);
            }
        }

        /// <summary>
        /// Reports only active databases; the elapsed time is zero between passes, when the shared
        /// stopwatch is stopped.
        /// </summary>
        public List<AsyncDatabaseState> GetDatabaseStatus()
        {
            List<AsyncDatabaseState> result = new List<AsyncDatabaseState>();
            foreach (AsyncDatabase db in databases)
            {
                if (db.settings.Active)
                {
                    AsyncDatabaseState state = new AsyncDatabaseState(db.settings, db.Stopwatch.IsRunning ? db.Stopwatch.Elapsed : TimeSpan.Zero, db.GetRemainingCountInQueues());
                    result.Add(state);
                }
            }
            return result;
        }

        public DbCommand CreateCommand()
        {
            // Uses the first database's DataAbstraction, so the list must hold at least one
            // database that has been started.
            return databases[0].da.GetCommand("");
        }

        /// <summary>
        /// Unlike AsyncDatabase.CreateParameter, this also adds the parameter to command.
        /// </summary>
        public DbParameter CreateParameter(DbCommand command, string name, object value)
        {
            DbParameter p = command.CreateParameter();
            p.ParameterName = name;
            p.Value = value;
            command.Parameters.Add(p);
            return p;
        }
    }
    /// <summary>
    /// Plain snapshot filled by GetDatabaseStatus.
    /// </summary>
    public class AsyncDatabaseState
    {
        public DatabaseSettingsAsync DatabaseSettings;

        public TimeSpan CurrentProcessElapsed;

        public int StatementsInAllQueues;

        public AsyncDatabaseState(DatabaseSettingsAsync settings, TimeSpan elapsed, int statementsToProcess)
        {
            DatabaseSettings = settings;
            CurrentProcessElapsed = elapsed;
            StatementsInAllQueues = statementsToProcess;
        }
    }
    /// <summary>
    /// Only builds one connection and one command from a provider factory, with no queue or thread.
    /// </summary>
    [Obsolete]
    public class AsyncMultipleDatabase
    {
        public AsyncMultipleDatabaseSettings Settings;

        public DbProviderFactory dbFactory;

        public DbCommand dbCommand;

        public DbConnection dbConnection;

        /// <summary>
        /// The factory must exist before GetConnection, and dbConnection before GetCommand, which
        /// fixes this order.
        /// </summary>
        public AsyncMultipleDatabase(AsyncMultipleDatabaseSettings settings)
        {
            this.Settings = settings;
            dbFactory = System.Data.Common.DbProviderFactories.GetFactory(this.Settings.Provider);
            dbConnection = GetConnection();
            dbCommand = GetCommand();
        }

        /// <summary>
        /// When ConnectionString is empty, a Server, Database, User ID and Password string is built
        /// from the separate settings; otherwise the given string is used as is. Each call returns
        /// a new connection that is not yet open.
        /// </summary>
        public DbConnection GetConnection()
        {
            DbConnection conn = dbFactory.CreateConnection();
            if (Settings.ConnectionString == "")
            {
                conn.ConnectionString = "Server=" + Settings.Host + ";Database=" + Settings.Database + ";User ID=" + Settings.User + ";Password=" + Settings.Password;
            }
            else
            {
                conn.ConnectionString = Settings.ConnectionString;
            }
            return conn;
        }

        public DbCommand GetCommand()
        {
            return dbConnection.CreateCommand();
        }
    }
}
