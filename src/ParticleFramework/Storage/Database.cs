/*
 * Name: Database.cs
 * Purpose: A common database interface.
 * Date: 4th July, 2010
 */

using MySql.Data.MySqlClient;

namespace ParticleFramework.Storage
{
    /// <summary>
    /// getCommand prepares a query; callers call closeClient once their commands are done.
    /// </summary>
    interface Database
    {
        //the functions that must handle all commands
        bool connect(string username, string password, string database, string host);
        MySqlCommand newCommand();
        MySqlCommand getCommand(string query);
        string buildConnectionString(string username, string password, string database, string host);
        string getString(string query);
        void noCommand(string query);
        void closeClient();
    }
}
