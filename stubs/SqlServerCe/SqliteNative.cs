// Stands in for System.Data.SQLite's own pre-loading of SQLite.Interop.dll: loads libSQLite.Interop.so from beside this assembly.
using System.IO;
using System.Runtime.InteropServices;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The dllmap in System.Data.SQLite.dll.config sends SQLite.Interop.dll to libSQLite.Interop.so,
    /// which Mono looks for beside System.Data.SQLite.dll. Where assemblies run from a shadow copy
    /// (xunit) that folder lacks the .so, so it is loaded here, by full path, from where this
    /// assembly came from; Mono's later load by name then finds it already loaded (its soname).
    /// </summary>
    internal static class SqliteNative
    {
        private const int RTLD_NOW = 2;
        private static bool _loaded;

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);

        public static void EnsureLoaded()
        {
            if (_loaded || Environment.OSVersion.Platform != PlatformID.Unix)
                return;
            _loaded = true;
            var assembly = typeof(SqliteNative).Assembly;
            foreach (var folder in new[] { Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath), Path.GetDirectoryName(assembly.Location) })
            {
                var file = Path.Combine(folder, "libSQLite.Interop.so");
                if (File.Exists(file) && dlopen(file, RTLD_NOW) != IntPtr.Zero)
                    return;
            }
        }
    }
}
