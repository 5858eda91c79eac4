// Stands in for the <entityFramework> and <system.data> sections of an app.config that registered SQL Server Compact 4.0.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The one Entity Framework configuration of every program and test: the provider invariant
    /// name SQL Server Compact had, "System.Data.SqlServerCe.4.0", resolves to SQLite (ADO.NET
    /// factory, EF provider services, migration SQL generator); contexts without a configured
    /// connection string get one from <see cref="SqliteConnectionFactory"/>; and every command
    /// passes <see cref="SqlCeCommandInterceptor"/>. Put
    /// <c>[DbConfigurationType(typeof(SqliteDbConfiguration))]</c> on the DbContext, or call
    /// <c>DbConfiguration.SetConfiguration(new SqliteDbConfiguration())</c> before any EF use.
    /// </summary>
    public class SqliteDbConfiguration : DbConfiguration
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";

        public SqliteDbConfiguration()
        {
            SqliteNative.EnsureLoaded();
            SetProviderFactory(ProviderInvariantName, SQLiteFactory.Instance);
            SetProviderFactoryResolver(new FactoryResolver());
            SetProviderServices(ProviderInvariantName, SqliteProviderServices.Instance);
            SetMigrationSqlGenerator(ProviderInvariantName, () => new SqliteMigrationSqlGenerator());
            SetDefaultConnectionFactory(new SqliteConnectionFactory());
            AddInterceptor(new SqlCeCommandInterceptor());
        }

        /// <summary>
        /// The netstandard2.0 build of System.Data.SQLite does not tell its connection's factory
        /// (DbConnection.DbProviderFactory), which is how EF finds it by default.
        /// </summary>
        private sealed class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection) =>
                connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
        }
    }
}
