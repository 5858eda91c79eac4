using System;
using System.IO;
using System.Threading;
using ValvoTec.Persistence;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// One database file for the test run under a temporary DataDirectory, made from nothing by
    /// DatabaseContext's own initializer.
    /// </summary>
    public class TestDatabase
    {
        public static string Directory { get; }

        static TestDatabase()
        {
            // Each Melnonex adapter and each device it connects keeps a pool thread for its task
            // queue; the run connects many, so the pool starts with room for them.
            ThreadPool.GetMinThreads(out int workers, out int ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 64), ports);
            Directory = Path.Combine(Path.GetTempPath(), "valvotec-tests-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", "/opt");
            // The context's own initializer runs every migration and the seed, as in the programs.
            using (var context = NewContext())
                context.Database.Initialize(true);
        }

        public static DatabaseContext NewContext()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", Directory);
            return new DatabaseContext();
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection
    {
    }
}
