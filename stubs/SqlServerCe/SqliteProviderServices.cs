// Stands in for EF6's SqlCeProviderServices: System.Data.SQLite.EF6's provider services plus create/exists/delete database.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using System.Linq;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Hands queries, updates and the provider manifest on to System.Data.SQLite.EF6's own provider
    /// services, and adds what that lacks: the database file is created, found and deleted here.
    /// </summary>
    public sealed class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

        private readonly DbProviderServices _sqlite =
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        private SqliteProviderServices() { }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            _sqlite.CreateCommandDefinition(providerManifest, commandTree);

        public override DbCommandDefinition CreateCommandDefinition(DbCommand prototype) => _sqlite.CreateCommandDefinition(prototype);

        protected override string GetDbProviderManifestToken(DbConnection connection) => _sqlite.GetProviderManifestToken(connection);

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            try
            {
                return _sqlite.GetProviderManifest(manifestToken);
            }
            catch (ArgumentException)
            {
                // A model stored by SQL Server Compact names its token ("4.0"), which SQLite does not know.
                return _sqlite.GetProviderManifest(_sqlite.GetProviderManifestToken(new SQLiteConnection()));
            }
        }

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value) =>
            _sqlite.SetParameterValue(parameter, parameterType, value);

        public override object GetService(Type type, object key) => _sqlite.GetService(type, key) ?? base.GetService(type, key);

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var path = DatabaseFile(connection);
            // A connection string with no file, such as an in-memory database, always counts as
            // existing here, so nothing is ever created for it.
            return path == null || File.Exists(path);
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            // SqlCeProviderServices creates the model's tables along with the database file. This
            // stub refuses any model that has entity sets and creates only an empty file, so the
            // tables must come from migrations.
            if (storeItemCollection != null && storeItemCollection.GetItems<EntityContainer>().Any(c => c.BaseEntitySets.Any()))
                throw new NotSupportedException("The SQLite stand-in creates tables through migrations only (MigrateDatabaseToLatestVersion).");
            var path = DatabaseFile(connection);
            if (path == null)
                return;
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            SQLiteConnection.CreateFile(path);
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var path = DatabaseFile(connection);
            if (path == null)
                return;
            SQLiteConnection.ClearAllPools();
            foreach (var file in new[] { path, path + "-journal", path + "-wal", path + "-shm" })
            {
                if (File.Exists(file))
                    File.Delete(file);
            }
        }

        /// <summary>The database file a connection string names, or null for an in-memory database.</summary>
        internal static string DatabaseFile(DbConnection connection) => DatabaseFile(connection.ConnectionString);

        internal static string DatabaseFile(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var dataSource = builder.TryGetValue("Data Source", out var value) ? value as string : null;
            if (string.IsNullOrEmpty(dataSource) || dataSource == ":memory:" || dataSource.StartsWith("file::memory:", StringComparison.OrdinalIgnoreCase))
                return null;
            const string dataDirectory = "|DataDirectory|";
            if (dataSource.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
            {
                var folder = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(folder))
                    folder = AppDomain.CurrentDomain.BaseDirectory;
                dataSource = Path.Combine(folder, dataSource.Substring(dataDirectory.Length).TrimStart('\\', '/'));
            }
            return Path.GetFullPath(dataSource);
        }
    }
}
