// Stand-in for the host's framework library (CommonService.Utils.Db): only the members that the plug-in
// calls, on SQLite. The connection string is the setting COMMONSERVICE_DB (default "Data Source=pos.db").
using System;
using System.Data;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace CommonService.Utils.Db
{
    public class DbHelper
    {
        /// <summary>
        /// Runs a query; each public property of param binds to the placeholder of its name.
        /// </summary>
        public static DataTable SelectAll(string sql, object param)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = CreateCommand(conn, sql, param))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// Runs one statement inside a transaction and gives the rows it affected.
        /// </summary>
        public static int InsertOrUpdateSqlWithTran(string sql, object param)
        {
            using (SqliteConnection conn = Open())
            using (SqliteTransaction tran = conn.BeginTransaction())
            using (SqliteCommand cmd = CreateCommand(conn, sql, param))
            {
                cmd.Transaction = tran;
                int result = cmd.ExecuteNonQuery();
                tran.Commit();
                return result;
            }
        }

        private static SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(Environment.GetEnvironmentVariable("COMMONSERVICE_DB") ?? "Data Source=pos.db");
            conn.Open();
            return conn;
        }

        private static SqliteCommand CreateCommand(SqliteConnection conn, string sql, object param)
        {
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            foreach (PropertyInfo property in param.GetType().GetProperties())
            {
                cmd.Parameters.AddWithValue(property.Name, property.GetValue(param) ?? DBNull.Value);
            }
            return cmd;
        }
    }

    public class DbUtils
    {
        public static string GetString(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static int GetInt(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }
    }
}
