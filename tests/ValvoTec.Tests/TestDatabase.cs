using System;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.SqlServerCe;
using System.IO;
using ValvoTec.Persistence;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// One database file for the test run under a temporary DataDirectory. The schema is made from
    /// the model, as the migrations' model snapshots are not in the tree.
    /// </summary>
    public class TestDatabase
    {
        public static string Directory { get; }

        static TestDatabase()
        {
            DbConfiguration.SetConfiguration(new SqliteDbConfiguration());
            Directory = Path.Combine(Path.GetTempPath(), "valvotec-tests-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
            AppDomain.CurrentDomain.SetData("DataDirectory", Directory);
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", "/opt");
            // The context's own initializer would run the migrations, whose model snapshots (.resx)
            // are not in the tree: the schema comes from one automatic migration of the model instead.
            using (var context = new DatabaseContext())
            {
                Database.SetInitializer<DatabaseContext>(null);
                context.Database.Initialize(true);
            }
            var configuration = new DbMigrationsConfiguration<DatabaseContext>
            {
                AutomaticMigrationsEnabled = true,
                MigrationsAssembly = typeof(TestDatabase).Assembly,
                MigrationsNamespace = typeof(TestDatabase).Namespace + ".NoMigrations",
            };
            new DbMigrator(configuration).Update();
        }

        public static DatabaseContext NewContext() => new DatabaseContext();
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection
    {
    }
}
