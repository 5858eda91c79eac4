// Stands in for System.Data.SqlServerCe.SqlCeEngine and RepairOption (the repair FileUtils.RepairDatabase runs), on the SQLite file.
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace System.Data.SqlServerCe
{
    public enum RepairOption
    {
        /// <summary>Keeps every row that can still be read; rows on damaged pages are lost.</summary>
        RecoverCorruptedRows = 1,
    }

    public sealed class SqlCeEngine
    {
        private readonly string _connectionString;

        /// <param name="connectionString">Names the database file with "Data Source=" (|DataDirectory| allowed).</param>
        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
            SqliteNative.EnsureLoaded();
        }

        /// <summary>
        /// Writes a repaired copy of the database to the file <paramref name="connectionString"/>
        /// names (the same file, or null, repairs in place). An intact database is copied whole and
        /// compacted (VACUUM INTO); a damaged one (PRAGMA integrity_check) is rebuilt from its schema
        /// and from every row that can still be read. The copy must pass the integrity check before it
        /// replaces the target; on any failure an exception is thrown and the target is untouched.
        /// </summary>
        public void Repair(string connectionString, RepairOption options)
        {
            var source = SqliteProviderServices.DatabaseFile(_connectionString)
                ?? throw new InvalidOperationException("The connection string names no database file.");
            var target = connectionString == null ? source : SqliteProviderServices.DatabaseFile(connectionString) ?? source;
            if (!File.Exists(source))
                throw new FileNotFoundException("The database file does not exist.", source);

            SQLiteConnection.ClearAllPools();
            var copy = target + ".repair";
            File.Delete(copy);
            try
            {
                using (var connection = Open(source))
                {
                    if (IsIntact(connection))
                        Execute(connection, "VACUUM INTO @value", copy);
                    else
                        Salvage(connection, copy);
                }
                using (var connection = Open(copy))
                {
                    if (!IsIntact(connection))
                        throw new InvalidDataException("The repaired copy of the database fails the integrity check.");
                }
                SQLiteConnection.ClearAllPools();
                File.Copy(copy, target, true);
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.Delete(copy);
            }
        }

        private static SQLiteConnection Open(string file)
        {
            var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file, Pooling = false }.ConnectionString);
            connection.Open();
            return connection;
        }

        private static bool IsIntact(SQLiteConnection connection)
        {
            try
            {
                var result = Query(connection, "PRAGMA integrity_check");
                return result.Count == 1 && "ok".Equals(result[0][0] as string, StringComparison.OrdinalIgnoreCase);
            }
            catch (SQLiteException)
            {
                return false;
            }
        }

        /// <summary>Schema first, then each table's rows (one by one where the table can't be read whole), then indexes and triggers.</summary>
        private static void Salvage(SQLiteConnection source, string copy)
        {
            var schema = Query(source, "SELECT type, name, sql FROM sqlite_master WHERE sql IS NOT NULL AND name NOT LIKE 'sqlite!_%' ESCAPE '!'");
            using (var target = Open(copy))
            {
                foreach (var table in schema.Where(o => (string)o[0] == "table"))
                    Execute(target, (string)table[2]);
            }

            Execute(source, "ATTACH DATABASE @value AS rescue", copy);
            try
            {
                foreach (var table in schema.Where(o => (string)o[0] == "table"))
                {
                    var name = "\"" + ((string)table[1]).Replace("\"", "\"\"") + "\"";
                    try
                    {
                        Execute(source, $"INSERT INTO rescue.{name} SELECT * FROM main.{name}");
                        continue;
                    }
                    catch (SQLiteException)
                    {
                        Execute(source, $"DELETE FROM rescue.{name}");
                    }

                    // Row by row: the row ids readable from either end of the table, each row on its own.
                    var rowIds = new SortedSet<long>();
                    foreach (var order in new[] { "ASC", "DESC" })
                    {
                        try
                        {
                            using (var command = new SQLiteCommand($"SELECT rowid FROM main.{name} ORDER BY rowid {order}", source))
                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                    rowIds.Add(reader.GetInt64(0));
                            }
                        }
                        catch (SQLiteException)
                        {
                        }
                    }
                    foreach (var rowId in rowIds)
                    {
                        try
                        {
                            Execute(source, $"INSERT OR IGNORE INTO rescue.{name} SELECT * FROM main.{name} WHERE rowid = @value", rowId);
                        }
                        catch (SQLiteException)
                        {
                        }
                    }
                }
                try
                {
                    Execute(source, "INSERT INTO rescue.sqlite_sequence SELECT * FROM main.sqlite_sequence");
                }
                catch (SQLiteException)
                {
                }
            }
            finally
            {
                Execute(source, "DETACH DATABASE rescue");
            }

            using (var target = Open(copy))
            {
                foreach (var other in schema.Where(o => (string)o[0] != "table"))
                    Execute(target, (string)other[2]);
            }
        }

        private static void Execute(SQLiteConnection connection, string sql, object value = null)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                if (value != null)
                    command.Parameters.AddWithValue("@value", value);
                command.ExecuteNonQuery();
            }
        }

        private static List<object[]> Query(SQLiteConnection connection, string sql)
        {
            using (var command = new SQLiteCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return rows;
            }
        }
    }
}
