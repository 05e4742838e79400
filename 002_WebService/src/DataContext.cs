/*
 * Runs SQL against a SQLite file using one connection per call. Each constructor builds the
 * connection string once. Every Execute method opens its own connection from that string, runs one
 * command and closes the connection in finally, so nothing stays open between calls. Any exception
 * is caught and turned into a sentinel result: null, -1 or an empty table. Update, Delete and
 * Insert build SQL text from their arguments and report success through the -1 sentinel of
 * ExecuteNonQuery.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;

namespace WebService
{
    public class DataContext
    {
        /// <summary>
        /// This is the only state the methods share; it is read on every call and not changed after
        /// construction.
        /// </summary>
        private string ConnectionString { get; set; }
        
        public DataContext()
        {
            // If only this constructor is used, the string stays empty, so every Execute call
            // fails to open and returns its sentinel.
            this.ConnectionString = String.Empty;
        }
        public DataContext(string filename) : this()
        {
            this.ConnectionString = String.Format("Data Source={0};Version=3;", filename);
        }
        public DataContext(string filename, string options) : this(filename)
        {
            // The options are appended as they are, so they must already be in Key=Value; form;
            // the text before them already ends with a semicolon.
            this.ConnectionString += options;
        }
        public DataContext(string filename, Dictionary<string,string> options) : this(filename)
        {
            string optionStr = "";
            foreach (KeyValuePair<string, string> kvp in options)
            {
                // For {Pooling: True} this builds "Pooling=True; ", and the Remove below drops the
                // trailing space to leave "Pooling=True;".
                optionStr += String.Format("{0}={1}; ", kvp.Key, kvp.Value);
            }
            // options must hold at least one pair; with none, Remove gets -1 and throws.
            optionStr = optionStr.Remove(optionStr.Length - 1);
            this.ConnectionString += optionStr;
        }

        public string ExecuteScalar(string sql)
        {
            SQLiteConnection connection = null;
            object result = null;
            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                // This yields the first column of the first row, or null when no row comes back. A
                // SQL NULL arrives as DBNull, whose ToString gives an empty string, so null and ""
                // mean different things.
                result = command.ExecuteScalar();
            }
            catch(Exception)
            {
            }
            finally
            {
                if(connection != null) connection.Close();
            }
            return result == null ? null : result.ToString();
        }

        public string ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            SQLiteConnection connection = null;
            object result = null;
            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                // Called with no extra arguments, parameters is an empty array and nothing is
                // bound.
                command.Parameters.AddRange(parameters);
                result = command.ExecuteScalar();
            }
            catch(Exception)
            {
            }
            finally
            {
                if(connection != null) connection.Close();
            }
            return result == null ? null : result.ToString();
        }

        public int ExecuteNonQuery(string sql)
        {
            SQLiteConnection connection = null;
            // This stays -1 if anything throws, and that is the sentinel Update, Delete and Insert
            // test for; otherwise it holds the affected-row count.
            int result = -1;
            try
            {
				connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                result = command.ExecuteNonQuery();
            }
            catch(Exception)
            {
            }
            finally
            {
                if(connection != null) connection.Close();
            }
            return result;
        }

        public int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            SQLiteConnection connection = null;
            int result = -1;
            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                result = command.ExecuteNonQuery();
            }
            catch(Exception)
            {
            }
            finally
            {
                if(connection != null) connection.Close();
            }
            return result;
        }

        public DataTable ExecuteQuery(string sql)
        {
            SQLiteConnection connection = null;
            SQLiteDataReader reader = null;
            // The table is created before the try, so the caller always gets a table and never
            // null, even on failure.
            DataTable result = new DataTable();
            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                reader = command.ExecuteReader();
                result.Load(reader);
            }
            catch(Exception)
            {
            }
            finally
            {
                if(reader != null) reader.Close();
                if(connection != null) connection.Close();
            }
            return result;
        }

        public DataTable ExecuteQuery(string sql, params SQLiteParameter[] parameters)
        {
            SQLiteConnection connection = null;
            SQLiteDataReader reader = null;
            DataTable result = new DataTable();
            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                reader = command.ExecuteReader();
                result.Load(reader);
            }
            catch(Exception)
            {
            }
            finally
            {
                if(reader != null) reader.Close();
                if(connection != null) connection.Close();
            }
            return result;
        }

        public bool Update(string table, Dictionary<string, string> data, string whereClause)
        {
            string setQuery = "";
            foreach (KeyValuePair<string, string> kvp in data)
            {
                // Values go into the SQL text unquoted, so strings must arrive as literals: {name:
                // "'Bob'", age: null} gives "name = 'Bob', age = null, ".
                setQuery += String.Format("{0} = {1}, ", kvp.Key, kvp.Value == null ? "null" : kvp.Value);
            }
            // This drops the trailing ", "; data must be non-empty, because with no pairs Remove
            // gets -2 and throws.
            setQuery = setQuery.Remove(setQuery.Length - 2);
            if(!String.IsNullOrEmpty(whereClause))
                setQuery = String.Format("update {0} set {1} where {2};", table, setQuery, whereClause);
            else
                setQuery = String.Format("update {0} set {1};", table, setQuery);
            int count = this.ExecuteNonQuery(setQuery);
            // This is true whenever the statement ran, even if it matched zero rows, and false
            // only when ExecuteNonQuery caught an exception.
            return count >= 0;
        }

        public bool Delete(string table, string whereClause)
        {
            // The where keyword is always written, so an empty whereClause gives SQL that fails,
            // and the method returns false.
            string deleteQuery = String.Format("delete from {0} where {1};", table, whereClause);
            int count = this.ExecuteNonQuery(deleteQuery);
            return count >= 0;
        }

        public bool Insert(string table, Dictionary<string, string> data)
        {
            string dataMemberString = "";
            string dataString = "";
            foreach (KeyValuePair<string, string> kvp in data)
            {
                dataMemberString += String.Format("{0}, ", kvp.Key);
                // Names and values are built in the same order, so the Nth column pairs with the
                // Nth value; null becomes SQL null.
                dataString += String.Format("{0}, ", kvp.Value == null ? "null" : kvp.Value);
            }
            // An empty data dictionary makes both Remove calls get -2 and throw.
            dataMemberString = dataMemberString.Remove(dataMemberString.Length - 2);
            dataString = dataString.Remove(dataString.Length - 2); 
            string insertQuery = String.Format("insert into {0}({1}) values({2});", table, dataMemberString, dataString);
            int count = this.ExecuteNonQuery(insertQuery);
            return count >= 0;
        }
    }
}
