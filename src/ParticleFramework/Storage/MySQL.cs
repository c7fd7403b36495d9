/*
 * Name: MySQL.cs
 * Purpose: The MySQL database. Each thread has one connection of its own: a new command closes
 *          that thread's previous connection, and any reader left on it, and opens one anew from
 *          the pool.
 */

using System;
using System.Threading;
using MySql.Data.MySqlClient;

namespace ParticleFramework.Storage
{
    class MySQL : Database
    {
        private string connectionString;
        /// <summary>
        /// Each thread sees its own Value, so commands on different threads never share a
        /// connection.
        /// </summary>
        private ThreadLocal<MySqlConnection> connection = new ThreadLocal<MySqlConnection>();

        public bool connect(string username, string password, string database, string host)
        {
            connectionString = buildConnectionString(username, password, database, host);
            try
            {
                // Opening one connection and closing it right away checks the credentials at
                // startup; any error is logged and turned into false.
                newCommand();
                closeClient();
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Unable to connect to the database: " + e.Message);
                return false;
            }
        }

        public MySqlCommand newCommand()
        {
            // Closing first means any command or reader this thread got from an earlier call is
            // dead once it asks for a new one, so a result has to be read completely before the
            // next query on the same thread.
            closeClient();
            connection.Value = new MySqlConnection(connectionString);
            connection.Value.Open();
            return connection.Value.CreateCommand();
        }

        public MySqlCommand getCommand(string query)
        {
            MySqlCommand command = newCommand();
            command.CommandText = query;
            return command;
        }

        public string buildConnectionString(string username, string password, string database, string host)
        {
            // The builder quotes each value, so characters such as ';' in a password cannot break
            // the connection string.
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = host;
            builder.UserID = username;
            builder.Password = password;
            builder.Database = database;
            return builder.ConnectionString;
        }

        public string getString(string query)
        {
            // Convert.ToString turns both a missing row (null) and a NULL column (DBNull) into an
            // empty string.
            return Convert.ToString(getCommand(query).ExecuteScalar());
        }

        public void noCommand(string query)
        {
            getCommand(query).ExecuteNonQuery();
        }

        public void closeClient()
        {
            if (connection.Value != null)
            {
                connection.Value.Close();
                // Clearing the slot makes a later closeClient on this thread do nothing.
                connection.Value = null;
            }
        }
    }
}
