// Stands in for EF6's SqlCeConnectionFactory (and the app.config connection string "ValvoTec.Persistence.DatabaseContext").
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.IO;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Makes the SQLite connection for a DbContext whose name or connection string has no entry in
    /// the application's configuration. The name "ValvoTec.Persistence.DatabaseContext" is the file
    /// |DataDirectory|DatabaseContext.sdf; another name is a file under |DataDirectory| (".sdf" added
    /// when it lacks it), a path is that file, and a connection string is used as it is.
    /// Foreign keys are enforced, as SQL Server Compact does.
    /// </summary>
    public class SqliteConnectionFactory : IDbConnectionFactory
    {
        private static readonly Dictionary<string, string> NamedDatabases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["ValvoTec.Persistence.DatabaseContext"] = "|DataDirectory|DatabaseContext.sdf",
        };

        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            var builder = new SQLiteConnectionStringBuilder();
            if (nameOrConnectionString.IndexOf('=') >= 0)
            {
                builder.ConnectionString = nameOrConnectionString;
            }
            else
            {
                var name = nameOrConnectionString;
                if (!NamedDatabases.TryGetValue(name, out var file))
                {
                    file = Path.IsPathRooted(name) || name.EndsWith(".sdf", StringComparison.OrdinalIgnoreCase) ? name : name + ".sdf";
                    if (!Path.IsPathRooted(file))
                        file = "|DataDirectory|" + file;
                }
                builder.DataSource = file;
                builder.ForeignKeys = true;
            }
            return new SQLiteConnection(builder.ConnectionString);
        }
    }
}
