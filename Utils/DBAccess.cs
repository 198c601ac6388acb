using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Utils
{
    public interface IDBAccess : IDisposable
    {
        string InitParamtersList();
        void AddParamter(string paramsList, string name, object value, DbType type);
        void ParamtersClear(string paramsList);
        int ExecuteSql(string sql);
        int ExecuteSql(string sql, string paramsList);
        SQLiteDataReader QuerySql(string sql);
        int QueryRecordCount(string sql);
        int GetIdentity();
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
    }

    /// <summary>
    /// One open SQLite connection. InitParamtersList returns a handle naming a parameter list that
    /// AddParamter fills and ExecuteSql(sql, handle) binds; ParamtersClear drops it.
    /// </summary>
    public class DBAccess : IDBAccess
    {
        private readonly SQLiteConnection connection;
        private readonly Dictionary<string, List<SQLiteParameter>> paramtersLists = new Dictionary<string, List<SQLiteParameter>>();
        private SQLiteTransaction transaction;

        public DBAccess(string dbPath) : this(dbPath, "")
        {
        }

        public DBAccess(string dbPath, string password)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = dbPath;
            if (!string.IsNullOrEmpty(password))
                builder.Password = password;
            connection = new SQLiteConnection(builder.ToString());
            connection.Open();
        }

        /// <summary>
        /// Opens dbPath. A new file (missing or empty) first gets its folder, then the tables of
        /// its shipped SQL, which openSql reads.
        /// </summary>
        public static DBAccess OpenOrCreate(string dbPath, string password, Func<Stream> openSql)
        {
            bool isNew = !File.Exists(dbPath) || new FileInfo(dbPath).Length == 0;
            if (isNew)
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dbPath)));
            DBAccess db = new DBAccess(dbPath, password);
            if (isNew)
            {
                using (StreamReader reader = new StreamReader(openSql()))
                    db.ExecuteSql(reader.ReadToEnd());
            }
            return db;
        }

        public string InitParamtersList()
        {
            string handle = Guid.NewGuid().ToString("N");
            lock (paramtersLists)
                paramtersLists[handle] = new List<SQLiteParameter>();
            return handle;
        }

        public void AddParamter(string paramsList, string name, object value, DbType type)
        {
            SQLiteParameter parameter = new SQLiteParameter(name, type);
            parameter.Value = value ?? DBNull.Value;
            lock (paramtersLists)
                paramtersLists[paramsList].Add(parameter);
        }

        public void ParamtersClear(string paramsList)
        {
            lock (paramtersLists)
                paramtersLists.Remove(paramsList ?? "");
        }

        public int ExecuteSql(string sql)
        {
            return ExecuteSql(sql, null);
        }

        public int ExecuteSql(string sql, string paramsList)
        {
            using (SQLiteCommand command = CreateCommand(sql, paramsList))
                return command.ExecuteNonQuery();
        }

        public SQLiteDataReader QuerySql(string sql)
        {
            return CreateCommand(sql, null).ExecuteReader();
        }

        /// <summary>
        /// Runs the statement and returns the number of rows it changed.
        /// </summary>
        public int QueryRecordCount(string sql)
        {
            return ExecuteSql(sql);
        }

        public int GetIdentity()
        {
            return (int)connection.LastInsertRowId;
        }

        public void BeginTransaction()
        {
            transaction = connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            transaction.Commit();
            transaction = null;
        }

        public void RollbackTransaction()
        {
            if (transaction != null)
                transaction.Rollback();
            transaction = null;
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private SQLiteCommand CreateCommand(string sql, string paramsList)
        {
            SQLiteCommand command = new SQLiteCommand(sql, connection, transaction);
            if (paramsList != null)
            {
                lock (paramtersLists)
                {
                    List<SQLiteParameter> parameters;
                    if (paramtersLists.TryGetValue(paramsList, out parameters))
                        command.Parameters.AddRange(parameters.ToArray());
                }
            }
            return command;
        }
    }
}
