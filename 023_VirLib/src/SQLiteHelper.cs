/*
 * Wraps System.Data.SQLite so that each call opens its own connection from the stored string.
 * Statements, scalars and transactions close that connection before returning, while ExecuteReader
 * hands connection ownership to the reader it returns. CreateCommand builds every command and
 * attaches the parameters when there are any.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace VirLib
{
    /// <summary>
    /// Runs one statement on a connection of its own, opened from the connection string for that call.
    /// </summary>
    public class SQLiteHelper
    {
        private string connectionString;

        public SQLiteHelper(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            // The using blocks close the connection and dispose the command even when the
            // statement throws.
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, commandType, commandText, parameters))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs commandText, which may hold several statements; useTransaction wraps them in one
        /// transaction of the helper's own.
        /// </summary>
        public int ExecuteNonQuery(string commandText, bool useTransaction)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                // A null transaction is allowed in using; if ExecuteNonQuery throws before Commit,
                // disposing the uncommitted transaction rolls it back.
                using (SQLiteTransaction tran = useTransaction ? conn.BeginTransaction() : null)
                using (SQLiteCommand cmd = CreateCommand(conn, CommandType.Text, commandText, null))
                {
                    int result = cmd.ExecuteNonQuery();
                    if (tran != null)
                        tran.Commit();
                    return result;
                }
            }
        }

        /// <summary>
        /// The connection closes when the returned reader is closed.
        /// </summary>
        public DbDataReader ExecuteReader(CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();
            // The connection is not disposed here: CloseConnection closes it when the caller
            // closes or disposes the reader, so the caller must do so.
            return CreateCommand(conn, commandType, commandText, parameters).ExecuteReader(CommandBehavior.CloseConnection);
        }

        public object ExecuteScalar(CommandType commandType, string commandText, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, commandType, commandText, parameters))
                {
                    // Returns the first column of the first row of the result.
                    return cmd.ExecuteScalar();
                }
            }
        }

        private static SQLiteCommand CreateCommand(SQLiteConnection conn, CommandType commandType, string commandText, SQLiteParameter[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(commandText, conn);
            cmd.CommandType = commandType;
            // With params and no arguments the array is empty, not null; a null array adds
            // nothing.
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);
            return cmd;
        }
    }
}
