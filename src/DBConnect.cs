/*
 * Builds a SQL Server connection to the Insurance database with Windows integrated security,
 * taking the server name from the first line of servername.txt beside the executing assembly, and
 * returns it without opening it.
 */
using System.Data.SqlClient;
using System.IO;
using System.Reflection;

namespace AutoUpdater
{
    class DBConnect
    {
        // Name of database in Mssql
        private static string DB_Name;

        // Source for Database
        private static string source;

        // Set Connection From MSSQL
        private static SqlConnection NewCon;

        // Connection String
        private static string conStr;

        public static object ConfigurationManager { get; private set; }

        // Constructor
        public DBConnect()
        {}

        // Function For Connect To Database In Mssql
        public static SqlConnection getConnection()
        {
            // Counts lines so that only the first line replaces the default server; later lines
            // are read but ignored, and an empty file keeps the default.
            int i = 0;
            source = @".\sqlexpress";
            // ReadAllLines throws if servername.txt is missing from the assembly's folder.
            foreach (string line in File.ReadAllLines(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\servername.txt"))
            {
                i++;
                if (i == 1)
                    source = line;
            }
            DB_Name = "Insurance";
            conStr = "Data Source=" + source + "; " + "Initial Catalog=" + DB_Name + ";" + "Integrated Security=SSPI;";
            // Each call replaces the shared static NewCon with a new connection, which the caller
            // opens and disposes.
            NewCon = new SqlConnection(conStr);
            return NewCon;
        }
    }
}
