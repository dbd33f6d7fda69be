/*
 * Builds a SQLite file of directory and file rows and reads those rows back by their parent path.
 * A caller runs SqliteAddDataInit, which recreates the database, opens one shared connection and
 * transaction, and starts ProcessQueue on the thread pool. Producers enqueue async callbacks with
 * EnqueueTask; each callback usually calls InsertBatchAsync, which writes through the same
 * connection and transaction. After SuccessStop sets IsExcuteFinish, ProcessQueue drains the
 * queue, commits once, disposes both objects and sets IsRunFinish. The read methods each open
 * their own short-lived connection and query one table by current_path.
 */
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace WindowsPartitionManager.Managers
{
    /// <summary>
    /// The connection, the transaction and the two flags are instance state shared by the insert
    /// path and the background queue loop, so one instance serves one load at a time.
    /// </summary>
    public class SqliteDataBaseManager
    {
        // 存放数据库到configures底下
        private const string DefaultDbPath = "backup.db";

        /// <summary>
        /// Instance builds this object on first access and returns that same object afterwards.
        /// </summary>
        private static readonly Lazy<SqliteDataBaseManager> _instance = new Lazy<SqliteDataBaseManager>(() => new SqliteDataBaseManager());
        private readonly string _connectionstring;
        private readonly string _dbPath;
        /// <summary>
        /// Callbacks are taken off in FIFO order by ProcessQueue, and each one is awaited before
        /// the next starts, so inserts on the shared connection never overlap.
        /// </summary>
        private readonly ConcurrentQueue<Func<Task>> _queue = new ConcurrentQueue<Func<Task>>();
        /// <summary>
        /// This field and _sqliteTransaction are opened by SqliteAddDataInit or InsertBatchAsync,
        /// whichever runs first, and are disposed and nulled only by ProcessQueue after the commit.
        /// </summary>
        private SQLiteConnection _sqliteConnection;
        private SQLiteTransaction _sqliteTransaction;

        public bool _isdone = false;

        public SqliteDataBaseManager()
        {
            // 创建数据库文件路径
            _dbPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Configures", DefaultDbPath);
            // 创建数据库连接字符串
            _connectionstring = $"Data Source={_dbPath};Version=3;";
        }

        /// <summary>
        /// This is set by SuccessStop and reset by SqliteAddDataInit. It tells ProcessQueue that no
        /// more work is coming and it may commit once the queue is empty.
        /// </summary>
        public bool IsExcuteFinish { get; private set; } = false;
        /// <summary>
        /// ProcessQueue sets this after it commits and disposes, so a caller can poll it to learn
        /// that the data is fully written.
        /// </summary>
        public bool IsRunFinish { get; private set; } = false;

        // 单例实例
        public static SqliteDataBaseManager Instance => _instance.Value;

        private void InitializeDatabase()
        {
            //判斷有沒有檔案存在如果有刪除檔案
            if (DeleteDatabase())
            {
                LoggerHelper.Log.Info("Create Table DB File");
                SQLiteConnection.CreateFile(_dbPath);
            }

            // 创建或打开数据库连接
            using (var conn = new SQLiteConnection(_connectionstring))
            {
                conn.Open();

                // 创建文件目录表
                using (var cmd = new SQLiteCommand(CreateTableQuery("directories"), conn))
                {
                    cmd.ExecuteNonQuery();
                }

                // 创建文件表
                using (var cmd = new SQLiteCommand(CreateTableQuery("files"), conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // 根据表名构造对应的创建表的sql语句
        private string CreateTableQuery(string tableName)
        {
            // The keys "directories" and "files" map to the tables dirstable and filestable. Any
            // other key throws ArgumentException.
            switch (tableName)
            {
                case "directories":
                    return @"
                    CREATE TABLE IF NOT EXISTS dirstable (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        current_path TEXT NOT NULL,
                        name TEXT NOT NULL,
                        path TEXT UNIQUE NOT NULL,
                        size INTEGER DEFAULT 0,
                        last_modified_time INTEGER DEFAULT 0
                    );";

                case "files":
                    return @"
                    CREATE TABLE IF NOT EXISTS filestable (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        current_path TEXT NOT NULL,
                        name TEXT NOT NULL,
                        path TEXT UNIQUE NOT NULL,
                        size INTEGER DEFAULT 0,
                        last_modified_time INTEGER DEFAULT 0
                    );";

                default:
                    throw new ArgumentException("Unknown table name: " + tableName);
            }
        }

        /// <summary>
        /// The callback is only stored here. It runs when the ProcessQueue loop started by
        /// SqliteAddDataInit picks it up.
        /// </summary>
        public void EnqueueTask(Func<Task> asyncCallback)
        {
            if (asyncCallback == null)
                throw new ArgumentNullException(nameof(asyncCallback));
            _queue.Enqueue(asyncCallback);
        }

        /// <summary>
        /// This only raises the flag. The commit happens later, on the ProcessQueue thread, once
        /// every queued callback has finished.
        /// </summary>
        public void SuccessStop()
        {
            this.IsExcuteFinish = true;
        }

        /// <summary>
        /// The order matters: recreate the file, reset both flags, open the shared connection and
        /// transaction, and only then start the loop. If the flags were reset after the loop
        /// started, a finished state from an earlier run could end the new loop at once. When the
        /// first DeleteDatabase call succeeds, the call inside InitializeDatabase finds no file,
        /// returns true and creates one.
        /// </summary>
        public void SqliteAddDataInit()
        {
            // 重新初始化
            if (DeleteDatabase()) InitializeDatabase();
            IsExcuteFinish = false;
            IsRunFinish = false;

            if (_sqliteConnection == null)
            {
                _sqliteConnection = new SQLiteConnection(_connectionstring);
                _sqliteConnection.Open();

                using (SQLiteCommand cmd = _sqliteConnection.CreateCommand())
                {
                    // MEMORY keeps the rollback journal in RAM instead of a file beside the
                    // database. This speeds up the many inserts of one large transaction.
                    cmd.CommandText = "PRAGMA journal_mode = MEMORY;";
                    cmd.ExecuteNonQuery();
                }
            }

            if (_sqliteTransaction == null)
            {
                _sqliteTransaction = _sqliteConnection.BeginTransaction();
            }

            LoggerHelper.Log.Info("Start ProcessQueue");
            // The loop is not awaited, so this method returns at once while inserts keep running
            // in the background.
            Task.Run(() => ProcessQueue());
        }

        /// <summary>
        /// This runs inside queued callbacks. It opens the shared connection and transaction itself
        /// only if they are null, so it joins the transaction that SqliteAddDataInit opened.
        /// </summary>
        public async Task InsertBatchAsync(List<PreviewDirInfo> dirs, List<PreviewFileInfo> files, string current_path)
        {
            if (_sqliteConnection == null)
            {
                _sqliteConnection = new SQLiteConnection(_connectionstring);
                await _sqliteConnection.OpenAsync();
                using (SQLiteCommand cmd = _sqliteConnection.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA journal_mode = MEMORY;";
                    await cmd.ExecuteNonQueryAsync();
                }
            }

            if (_sqliteTransaction == null)
            {
                _sqliteTransaction = _sqliteConnection.BeginTransaction();
            }

            // Directories are inserted before files. An exception stops the rest of this batch,
            // for example a duplicate path in filestable. Rows inserted before it stay in the open
            // transaction.
            try
            {
                foreach (var dir in dirs)
                    await InsertDirectoryAsync(dir, current_path, _sqliteConnection, _sqliteTransaction);

                foreach (var file in files)
                    await InsertFileAsync(file, current_path, _sqliteConnection, _sqliteTransaction);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the callback completes normally and
                // ProcessQueue moves on to the next batch.
                LoggerHelper.Log.Info("Failed to insert batch data: " + ex.Message);
            }
        }

        private async Task ProcessQueue()
        {
            // This polling loop ends only through the commit branch, which needs IsExcuteFinish
            // set by SuccessStop.
            while (!IsRunFinish)
            {
                while (_queue.TryDequeue(out var asyncCallback))
                {
                    try
                    {
                        if (asyncCallback != null)
                        {
                            // Awaiting each callback here runs all batches one after another on
                            // the single shared transaction.
                            await asyncCallback();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Sqlite Add Data Error: " + ex.Message);
                    }
                }

                // Both conditions must hold: SuccessStop was called, and nothing was enqueued
                // since the drain above, so no late batch is left out of the commit.
                if (IsExcuteFinish && _queue.IsEmpty)
                {
                    LoggerHelper.Log.Info("Excute Commit");
                    try
                    {
                        _sqliteTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Log.Info("Failed to insert batch data: " + ex.Message);
                        // If the commit fails, the rollback discards every row of this run.
                        _sqliteTransaction?.Rollback();
                    }
                    finally
                    {
                        // Both fields are nulled after they are disposed, so the next
                        // SqliteAddDataInit or InsertBatchAsync opens a fresh connection and
                        // transaction.
                        LoggerHelper.Log.Info("Start Dispose");
                        _sqliteTransaction?.Dispose();
                        _sqliteTransaction = null;
                        _sqliteConnection?.Dispose();
                        _sqliteConnection = null;
                    }

                    LoggerHelper.Log.Info("insert Add Data Finish");
                    IsRunFinish = true;
                    return;
                }
                else
                {
                    // When the queue is empty and SuccessStop has not been called, the thread
                    // waits 300 ms before it checks the queue again.
                    Thread.Sleep(300);
                }
            }
        }

        private async Task InsertDirectoryAsync(PreviewDirInfo dir, string current_path, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = @"
                INSERT INTO dirstable (current_path, name, path, size, last_modified_time)
                VALUES (@current_path, @name, @path, @size, @last_modified_time)";
                cmd.Parameters.AddWithValue("@current_path", current_path);
                cmd.Parameters.AddWithValue("@name", dir.Name);
                cmd.Parameters.AddWithValue("@path", dir.Path);
                cmd.Parameters.AddWithValue("@size", dir.Size);
                cmd.Parameters.AddWithValue("@last_modified_time", dir.Last_modified_time);
                // The command must be tied to the shared transaction. Otherwise the insert would
                // not become part of the single commit done by ProcessQueue.
                cmd.Transaction = transaction;
                await cmd.ExecuteNonQueryAsync();
            }
        }

        private async Task InsertFileAsync(PreviewFileInfo file, string current_path, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = @"
                INSERT INTO filestable (current_path, name, path, size, last_modified_time)
                VALUES (@current_path, @name, @path, @size, @last_modified_time)";
                cmd.Parameters.AddWithValue("@current_path", current_path);
                cmd.Parameters.AddWithValue("@name", file.Name);
                cmd.Parameters.AddWithValue("@path", file.Path);
                cmd.Parameters.AddWithValue("@size", file.Size);
                cmd.Parameters.AddWithValue("@last_modified_time", file.Last_modified_time);
                cmd.Transaction = transaction;
                await cmd.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// The match on current_path is exact, so rows are returned only for the parent path given
        /// when the rows were inserted.
        /// </summary>
        public List<PreviewDirInfo> InDatabaseDirsTableReadData(string cuurent_path)
        {
            List<PreviewDirInfo> results = new List<PreviewDirInfo>();

            try
            {
                LoggerHelper.Log.Info("Dir Read Start");
                string sql = $"SELECT name,path,size,last_modified_time FROM dirstable WHERE current_path = @current_path";
                // Each read opens its own connection. Rows still in the uncommitted shared
                // transaction are not visible to it, so reads show data only after ProcessQueue
                // commits.
                using (var connection = new SQLiteConnection(_connectionstring))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "PRAGMA journal_mode = MEMORY;";
                        cmd.ExecuteNonQuery();
                    }

                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand command = new SQLiteCommand(sql, connection, transaction))
                        {
                            command.Parameters.AddWithValue("@current_path", cuurent_path);

                            using (var reader = command.ExecuteReader())
                            {
                                // Size and last_modified_time are converted to long. The DEFAULT 0
                                // in the schema gives 0 when an insert supplied no value.
                                while (reader.Read())
                                {
                                    var dirinfo = new PreviewDirInfo
                                    {
                                        Name = reader["name"].ToString(),
                                        Path = reader["path"].ToString(),
                                        Size = Convert.ToInt64(reader["size"]),
                                        Last_modified_time = Convert.ToInt64(reader["last_modified_time"]),
                                    };
                                    results.Add(dirinfo);
                                }
                            }
                        }
                    }
                }
                LoggerHelper.Log.Info("Dir Read End");
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Info("In DirsTable Read Data Error: " + ex.Message);
            }

            // After an error this returns the rows read before the failure, or an empty list if
            // the failure came before any row.
            return results;
        }
        /// <summary>
        /// This mirrors InDatabaseDirsTableReadData but reads filestable, with the same behavior
        /// for exact matches, visibility and partial results.
        /// </summary>
        public List<PreviewFileInfo> InDatabaseFilesTableReadData(string cuurent_path)
        {
            List<PreviewFileInfo> results = new List<PreviewFileInfo>();

            try
            {
                LoggerHelper.Log.Info("File Read Start");
                string sql = $"SELECT name,path,size,last_modified_time FROM filestable WHERE current_path = @current_path";
                using (var connection = new SQLiteConnection(_connectionstring))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "PRAGMA journal_mode = MEMORY;";
                        cmd.ExecuteNonQuery();
                    }

                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand command = new SQLiteCommand(sql, connection, transaction))
                        {
                            command.Parameters.AddWithValue("@current_path", cuurent_path);

                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var fileinfo = new PreviewFileInfo
                                    {
                                        Name = reader["name"].ToString(),
                                        Path = reader["path"].ToString(),
                                        Size = Convert.ToInt64(reader["size"]),
                                        Last_modified_time = Convert.ToInt64(reader["last_modified_time"]),
                                    };
                                    results.Add(fileinfo);
                                }
                            }
                        }
                    }
                }
                LoggerHelper.Log.Info("File Read End");
            }
            catch (Exception ex)
            {
                LoggerHelper.Log.Info("In FilesTable Read Data Error: " + ex.Message);
            }

            return results;
        }

        /// <summary>
        /// Returns true when the file was deleted or did not exist. Returns false only when
        /// File.Delete throws an IOException, for example because another open connection holds the
        /// file. Other exceptions are not caught here.
        /// </summary>
        public bool DeleteDatabase()
        {
            if (File.Exists(_dbPath))
            {
                try
                {
                    File.Delete(_dbPath);
                    return true;
                }
                catch (IOException ex)
                {
                    // The error is logged and the method falls through to return false, so callers
                    // skip the re-initialization.
                    LoggerHelper.Log.Error("Failed to delete database: " + ex.Message, ex);
                }
            }
            else
            {
                return true;
            }
            return false;
        }
    }
}
