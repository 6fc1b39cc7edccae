using System.Text;

namespace Sollano.Framework.Core
{
    public static class JetOLEDBHelper
    {
        public static string ProviderInvariantName
        {
            get
            {
                // Invariant name for DbProviderFactories; the Jet provider itself is named inside
                // the connection string.
                return "System.Data.OleDb";
            }
        }

        /// <summary>
        /// Creates a connection string that works with Jet
        /// </summary>
        /// <param name="path">Full path of your Jet database</param>
        /// <remarks>Example: ConnectionString(@"c:\somedatabase.mdb")</remarks>
        public static string ConnectionString(string path) { return ConnectionString(path, null, false); }

        /// <summary>
        /// Creates a connection string that works with Jet
        /// </summary>
        /// <param name="path">Full path of your Jet database</param>
        /// <param name="exclusive">Whether you want exclusive access to the database or not</param>
        /// <remarks>Example: ConnectionString(@"c:\somedatabase.mdb",true)</remarks>
        public static string ConnectionString(string path, bool exclusive) { return ConnectionString(path, null, exclusive); }

        /// <summary>
        /// Creates a connection string that works with Jet
        /// </summary>
        /// <param name="path">Full path of your Jet database</param>
        /// <param name="password">Password for your database</param>
        /// <remarks>Example: ConnectionString(@"c:\somedatabase.mdb","d4dpnijqyzxia2ck")</remarks>
        public static string ConnectionString(string path, string password) { return ConnectionString(path, password, false); }

        /// <summary>
        /// Creates a connection string that works with Jet
        /// </summary>
        /// <param name="path">Full path of your Jet database</param>
        /// <param name="password">Password for your database</param>
        /// <param name="exclusive">Whether you want exclusive access to the database or not</param>
        /// <remarks>Example: ConnectionString(@"c:\somedatabase.mdb","d4dpnijqyzxia2ck",true)</remarks>
        public static string ConnectionString(string path, string password, bool exclusive)
        {
            // Values are appended without quoting or escaping, so a path or password containing
            // ';' splits into extra connection string keywords.
            StringBuilder cstring = new StringBuilder();
            cstring.Append(@"Provider=Microsoft.Jet.OLEDB.4.0;");
            cstring.Append(string.Format("Data Source={0}", path));
            // A null or empty password leaves the password keyword out entirely rather than
            // writing an empty value.
            if (!string.IsNullOrEmpty(password)) { cstring.Append(string.Format(";Jet OLEDB:Database Password={0}", password)); }
            // Mode=12 is appended only when exclusive is true; otherwise the provider's default
            // sharing mode applies.
            if (exclusive == true) { cstring.Append(";Mode=12"); }
            return cstring.ToString();
        }
    }

}
