using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Resources.Logs;

namespace GameEngine.Database {
    /// <summary>
    /// Named SQLite connections (the game's local database and the lobby server's both use "main").
    /// Queries return their rows as lists of column values; a NULL column comes back as DBNull,
    /// whose ToString() is empty. A failed query is logged and returns null, a failed command is
    /// logged and ignored. With caching on, a query's rows are kept by its SQL text and returned
    /// again until Clear is called or caching is turned off.
    /// </summary>
    public class DatabaseManager {
        private static DatabaseManager manager = null;

        private class Connection {
            public SQLiteConnection Database;
            public bool Caching = false;
            public Dictionary<string, List<List<object>>> Cache = new Dictionary<string, List<List<object>>>();
        }

        private Dictionary<string, Connection> connections = new Dictionary<string, Connection>();

        private DatabaseManager() {
        }

        public static DatabaseManager Instance {
            get {
                if (manager == null) {
                    manager = new DatabaseManager();
                }
                return manager;
            }
        }

        /// <summary>
        /// Opens file under the given name, replacing any connection already open under it.
        /// create lets SQLite make the file when it is missing (otherwise opening a missing file
        /// fails); pooling and readOnly go to the SQLite connection string.
        /// </summary>
        public void OpenConnection(string name, string file, bool create, bool pooling, bool readOnly) {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            // Paths are written with backslashes; the native library does not map them.
            builder.DataSource = file.Replace('\\', Path.DirectorySeparatorChar);
            builder.FailIfMissing = !create;
            builder.Pooling = pooling;
            builder.ReadOnly = readOnly;

            SQLiteConnection database = new SQLiteConnection(builder.ConnectionString);
            database.Open();

            lock (connections) {
                CloseConnection(name);
                Connection c = new Connection();
                c.Database = database;
                connections[name] = c;
            }
        }

        private void CloseConnection(string name) {
            lock (connections) {
                Connection c;
                if (connections.TryGetValue(name, out c)) {
                    lock (c) {
                        c.Database.Close();
                    }
                    connections.Remove(name);
                }
            }
        }

        private Connection Get(string name) {
            lock (connections) {
                Connection c;
                if (!connections.TryGetValue(name, out c)) {
                    LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Database '" + name + "' is not open");
                    return null;
                }
                return c;
            }
        }

        /// <summary>Runs sql and returns its rows; any values are bound in order to @p0, @p1, ...</summary>
        public List<List<object>> ExecuteQuery(string name, string sql, params object[] values) {
            Connection c = Get(name);
            if (c == null) {
                return null;
            }

            lock (c) {
                List<List<object>> rows;
                if (c.Caching && values.Length == 0 && c.Cache.TryGetValue(sql, out rows)) {
                    return rows;
                }

                try {
                    rows = new List<List<object>>();
                    using (SQLiteCommand command = new SQLiteCommand(sql, c.Database)) {
                        for (int i = 0; i < values.Length; i++)
                            command.Parameters.AddWithValue("@p" + i, values[i]);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        while (reader.Read()) {
                            List<object> row = new List<object>(reader.FieldCount);
                            for (int i = 0; i < reader.FieldCount; i++) {
                                row.Add(reader.GetValue(i));
                            }
                            rows.Add(row);
                        }
                    }
                } catch (Exception e) {
                    LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Query failed (" + sql + "): " + e.Message);
                    return null;
                }

                if (c.Caching && values.Length == 0) {
                    c.Cache[sql] = rows;
                }
                return rows;
            }
        }

        /// <summary>Runs sql; any values are bound in order to @p0, @p1, ...</summary>
        public void ExecuteCommand(string name, string sql, params object[] values) {
            Connection c = Get(name);
            if (c == null) {
                return;
            }

            lock (c) {
                try {
                    using (SQLiteCommand command = new SQLiteCommand(sql, c.Database)) {
                        for (int i = 0; i < values.Length; i++)
                            command.Parameters.AddWithValue("@p" + i, values[i]);
                        command.ExecuteNonQuery();
                    }
                } catch (Exception e) {
                    LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Command failed (" + sql + "): " + e.Message);
                }
            }
        }

        public bool DoesTableExist(string name, string table) {
            Connection c = Get(name);
            if (c == null) {
                return false;
            }

            lock (c) {
                using (SQLiteCommand command = new SQLiteCommand("select count(*) from sqlite_master where type = 'table' and name = @name", c.Database)) {
                    command.Parameters.AddWithValue("@name", table);
                    return Convert.ToInt64(command.ExecuteScalar()) > 0;
                }
            }
        }

        /// <summary>
        /// Creates table with an optional integer primary key column named key (null for none;
        /// inserting null into it assigns the next id), followed by columns with the given types.
        /// </summary>
        public void CreateTable(string name, string table, string key, string[] columns, string[] types) {
            List<string> definitions = new List<string>();
            if (key != null) {
                definitions.Add(Quote(key) + " integer primary key");
            }
            for (int i = 0; i < columns.Length; i++) {
                definitions.Add(Quote(columns[i]) + " " + types[i]);
            }
            ExecuteCommand(name, "create table " + Quote(table) + " (" + string.Join(", ", definitions.ToArray()) + ")");
        }

        private static string Quote(string identifier) {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        public void SetCaching(string name, bool caching) {
            Connection c = Get(name);
            if (c == null) {
                return;
            }

            lock (c) {
                c.Caching = caching;
                if (!caching) {
                    c.Cache.Clear();
                }
            }
        }

        /// <summary>
        /// Forgets every cached query result of the connection.
        /// </summary>
        public void Clear(string name) {
            Connection c = Get(name);
            if (c == null) {
                return;
            }

            lock (c) {
                c.Cache.Clear();
            }
        }
    }
}
