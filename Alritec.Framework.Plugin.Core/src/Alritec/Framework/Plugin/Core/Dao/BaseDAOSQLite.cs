using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.Dao
{
    /// <summary>
    /// IBaseDAO over System.Data.SQLite. The database file is the setting DB_FILE (default
    /// Data/Alritec.db beside the program); when the file is missing it is created from the schema
    /// shipped as Data/Alritec.sql.
    /// </summary>
    internal class BaseDAOSQLite : IBaseDAO
    {
        public const string DbFileKey = "DB_FILE";
        private readonly object syncRoot = new object();
        private string preparedFile;

        public static string DataDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        private SQLiteConnection Open()
        {
            // The setting is read on every open, so a changed DB_FILE takes effect with the next
            // query.
            string file = PropertyUtil.GetValue(DbFileKey, Path.Combine(DataDirectory, "Alritec.db"));
            lock (syncRoot)
            {
                // Each file is checked once until another file is used; only a missing file gets
                // the schema.
                if (preparedFile != file && !File.Exists(file))
                {
                    CreateDatabase(file);
                }
                preparedFile = file;
            }
            // Pooling keeps connections open between calls; ClearResource releases them.
            SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file, Pooling = true }.ToString());
            connection.Open();
            return connection;
        }

        private static void CreateDatabase(string file)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            // The folder is created first, since CreateFile needs an existing folder.
            Directory.CreateDirectory(dir);
            // The schema is read before the file is made, so a missing Alritec.sql leaves no empty
            // database behind.
            string schema = File.ReadAllText(Path.Combine(DataDirectory, "Alritec.sql"));
            SQLiteConnection.CreateFile(file);
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file }.ToString()))
                {
                    connection.Open();
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = schema;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // Pools are cleared so no open handle blocks deleting the half-built file; the
                // error is then rethrown.
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
                throw;
            }
        }

        private static SQLiteCommand CreateCommand(SQLiteConnection connection, string sql, Dictionary<string, object> parameters)
        {
            SQLiteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> pair in parameters)
                {
                    // Keys without a leading @, : or $ get "@", so "id" and "@id" name the same
                    // parameter; an empty key becomes "@".
                    string name = pair.Key.Length > 0 && "@:$".IndexOf(pair.Key[0]) >= 0 ? pair.Key : "@" + pair.Key;
                    // A null value is bound as SQL NULL.
                    command.Parameters.AddWithValue(name, pair.Value ?? DBNull.Value);
                }
            }
            return command;
        }

        public ArrayList querySQL(string sql, Dictionary<string, object> parameters)
        {
            ArrayList rows = new ArrayList();
            foreach (DataRow row in querySQLDataTable(sql, parameters).Rows)
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                foreach (DataColumn column in row.Table.Columns)
                {
                    // Each row becomes a column-name map; SQL NULLs stay DBNull.Value, not null.
                    map[column.ColumnName] = row[column];
                }
                rows.Add(map);
            }
            return rows;
        }

        public DataTable querySQLDataTable(string sql)
        {
            return querySQLDataTable(sql, null);
        }

        public DataTable querySQLDataTable(string sql, Dictionary<string, object> parameters)
        {
            DataTable table = new DataTable();
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = CreateCommand(connection, sql, parameters))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
            {
                adapter.Fill(table);
            }
            return table;
        }

        public T queryValueSQL<T>(string sql, Dictionary<string, object> parameters)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = CreateCommand(connection, sql, parameters))
            {
                object value = command.ExecuteScalar();
                // No row gives null and an SQL NULL gives DBNull; both return default(T), e.g. 0
                // for int.
                if (value == null || value is DBNull)
                {
                    return default(T);
                }
                // ChangeType turns SQLite's Int64 into T, e.g. long 5 to int 5; a value out of T's
                // range throws OverflowException.
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }

        public int updateSQL(string sql, Dictionary<string, object> parameters)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = CreateCommand(connection, sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        public int updateSQL(string[] sqls, List<Dictionary<string, object>> parameters)
        {
            int count = 0;
            using (SQLiteConnection connection = Open())
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                // Statements and parameter maps pair by index; parameters needs at least
                // sqls.Length entries, and an entry may be null.
                for (int i = 0; i < sqls.Length; i++)
                {
                    using (SQLiteCommand command = CreateCommand(connection, sqls[i], parameters[i]))
                    {
                        command.Transaction = transaction;
                        count += command.ExecuteNonQuery();
                    }
                }
                // Commit only after every statement ran; an exception disposes the transaction
                // uncommitted, undoing all of them.
                transaction.Commit();
            }
            return count;
        }

        public void ClearResource()
        {
            // This clears every SQLite pool in the process, not just this database's.
            SQLiteConnection.ClearAllPools();
        }
    }
}
