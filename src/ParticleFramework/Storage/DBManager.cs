/*
 * Name: DBManager.cs
 * Purpose: Holds the database that the properties file names.
 */

namespace ParticleFramework.Storage
{
    static class DBManager
    {
        public static Database database;

        /// <summary>
        /// Only "mysql" is accepted; database is assigned only after a successful connect, so a
        /// failure leaves the previous value in place.
        /// </summary>
        public static bool Initialize(string type, string user, string pass, string host, string name)
        {
            if (type != "mysql")
            {
                Log.Error("Unknown database type: " + type);
                return false;
            }
            Database mysql = new MySQL();
            // The database name goes before the host here, matching the parameter order of
            // connect.
            if (!mysql.connect(user, pass, name, host))
                return false;
            database = mysql;
            return true;
        }
    }
}
