// Stands in for SQL Server Compact's ALTER TABLE (alter/drop column, add/drop constraint): SQLite's table-rebuild steps.
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A rebuild directive names a table and the changes to make to it, one per line, fields split
    /// by tabs. It is not SQL (so it fails loudly if it ever reaches SQLite unexpanded):
    /// <see cref="SqlCeCommandInterceptor"/> expands it, when the command runs, into SQLite's
    /// documented steps (create the new table, copy the rows, drop the old table, rename, recreate
    /// indexes and triggers), from the table as it stands in the database at that moment.
    /// A change is made to reach the state it names: a column to drop that the table lacks is no
    /// change, and a column to alter (or add) that it lacks is added with the definition given.
    /// </summary>
    internal static class SqliteTableRebuild
    {
        private const string Prefix = "SQLCE REBUILD TABLE\t";

        public static string Directive(string table) => Prefix + table;

        public static bool IsDirective(string sql) => sql != null && sql.StartsWith(Prefix, StringComparison.Ordinal);

        public static bool IsDirectiveFor(string sql, string table) =>
            IsDirective(sql) && string.Equals(sql.Substring(Prefix.Length).Split('\n')[0], table, StringComparison.OrdinalIgnoreCase);

        public static string AddChange(string directive, string[] change) => directive + "\n" + string.Join("\t", change);

        private sealed class Column
        {
            public string Name, Type, Default, Definition, CopyDefault;
            public bool NotNull;
            public int KeyPosition;
        }

        private sealed class ForeignKey
        {
            public string Principal, OnDelete, OnUpdate;
            public List<string> From = new List<string>(), To = new List<string>();
        }

        /// <summary>The SQL script that carries out <paramref name="directive"/> on the table as it is now.</summary>
        public static string Expand(DbCommand command, string directive)
        {
            var lines = directive.Substring(Prefix.Length).Split('\n');
            var table = lines[0];

            var createSql = Query(command, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", table)
                .Select(r => r[0] as string).FirstOrDefault();
            if (createSql == null)
                throw new InvalidOperationException($"Can't alter table '{table}': it does not exist.");
            bool autoIncrement = createSql.IndexOf("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase) >= 0;

            var columns = Query(command, "SELECT name, type, \"notnull\", dflt_value, pk FROM pragma_table_info(@p0) ORDER BY cid", table)
                .Select(r => new Column
                {
                    Name = (string)r[0],
                    Type = r[1] as string ?? "",
                    NotNull = Convert.ToInt64(r[2]) != 0,
                    Default = r[3] as string,
                    KeyPosition = Convert.ToInt32(r[4]),
                }).ToList();
            var originalNames = new HashSet<string>(columns.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);

            var foreignKeys = new List<ForeignKey>();
            foreach (var group in Query(command, "SELECT id, \"table\", \"from\", \"to\", on_update, on_delete FROM pragma_foreign_key_list(@p0) ORDER BY id, seq", table)
                .GroupBy(r => Convert.ToInt64(r[0])))
            {
                var fk = new ForeignKey { Principal = (string)group.First()[1], OnUpdate = group.First()[4] as string, OnDelete = group.First()[5] as string };
                foreach (var r in group)
                {
                    fk.From.Add((string)r[2]);
                    if (r[3] is string to) fk.To.Add(to);
                }
                foreignKeys.Add(fk);
            }

            foreach (var line in lines.Skip(1))
                Apply(table, line.Split('\t'), columns, foreignKeys, ref autoIncrement);

            var dependents = Query(command, "SELECT type, name, sql FROM sqlite_master WHERE type IN ('index', 'trigger') AND tbl_name = @p0 COLLATE NOCASE AND sql IS NOT NULL", table)
                .Select(r => new { Type = (string)r[0], Name = (string)r[1], Sql = (string)r[2] }).ToList();

            var newTable = table + "__rebuild";
            var script = new StringBuilder();
            script.Append("CREATE TABLE ").Append(Quote(newTable)).Append(" (\n");
            var keyColumns = columns.Where(c => c.KeyPosition > 0).OrderBy(c => c.KeyPosition).ToList();
            bool inlineKey = autoIncrement && keyColumns.Count == 1 && keyColumns[0].Definition == null
                && string.Equals(keyColumns[0].Type, "INTEGER", StringComparison.OrdinalIgnoreCase);
            var parts = columns.Select(c => "  " + Quote(c.Name) + " " + (inlineKey && c == keyColumns[0] ? "INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT" : Definition(c))).ToList();
            if (keyColumns.Count > 0 && !inlineKey)
                parts.Add("  PRIMARY KEY (" + string.Join(", ", keyColumns.Select(c => Quote(c.Name))) + ")");
            foreach (var fk in foreignKeys)
            {
                parts.Add("  FOREIGN KEY (" + string.Join(", ", fk.From.Select(Quote)) + ") REFERENCES " + Quote(fk.Principal)
                    + (fk.To.Count > 0 ? " (" + string.Join(", ", fk.To.Select(Quote)) + ")" : "")
                    + Action("DELETE", fk.OnDelete) + Action("UPDATE", fk.OnUpdate));
            }
            script.Append(string.Join(",\n", parts)).Append("\n);\n");

            var copied = columns.Where(c => originalNames.Contains(c.Name)).ToList();
            script.Append("INSERT INTO ").Append(Quote(newTable)).Append(" (").Append(string.Join(", ", copied.Select(c => Quote(c.Name))))
                .Append(") SELECT ")
                .Append(string.Join(", ", copied.Select(c => c.CopyDefault != null ? $"COALESCE({Quote(c.Name)}, {c.CopyDefault})" : Quote(c.Name))))
                .Append(" FROM ").Append(Quote(table)).Append(";\n");
            script.Append("DROP TABLE ").Append(Quote(table)).Append(";\n");
            script.Append("ALTER TABLE ").Append(Quote(newTable)).Append(" RENAME TO ").Append(Quote(table)).Append(";\n");

            if (inlineKey)
            {
                // Ids handed out before stay used: the new table's counter starts where the old one was.
                var sequence = Query(command, "SELECT seq FROM sqlite_sequence WHERE name = @p0", table).Select(r => r[0]).FirstOrDefault();
                if (sequence != null)
                {
                    script.Append("UPDATE sqlite_sequence SET seq = @rebuild_seq WHERE name = @rebuild_table AND seq < @rebuild_seq;\n");
                    AddParameter(command, "@rebuild_seq", Convert.ToInt64(sequence));
                    AddParameter(command, "@rebuild_table", table);
                }
            }

            var remaining = new HashSet<string>(columns.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
            foreach (var dependent in dependents)
            {
                // An index on a column that is gone goes with it; a trigger is kept as written.
                if (dependent.Type == "index"
                    && Query(command, "SELECT name FROM pragma_index_info(@p0)", dependent.Name).Any(r => !(r[0] is string c) || !remaining.Contains(c)))
                    continue;
                script.Append(dependent.Sql).Append(";\n");
            }
            return script.ToString();
        }

        private static void Apply(string table, string[] change, List<Column> columns, List<ForeignKey> foreignKeys, ref bool autoIncrement)
        {
            Column Get(string name) => columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            Column Find(string name) => Get(name) ?? throw new InvalidOperationException($"Table '{table}' has no column '{name}'.");
            List<string> List(string value) => value.Length == 0 ? new List<string>() : value.Split(',').ToList();
            bool SameColumns(List<string> a, List<string> b) =>
                a.Count == b.Count && a.Zip(b, (x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase)).All(x => x);

            switch (change[0])
            {
                case "DropColumn":
                {
                    var column = Get(change[1]);
                    if (column == null)
                        break;
                    columns.Remove(column);
                    foreignKeys.RemoveAll(fk => fk.From.Contains(column.Name, StringComparer.OrdinalIgnoreCase));
                    break;
                }
                case "AlterColumn":
                {
                    var column = Get(change[1]);
                    if (column == null)
                        columns.Add(column = new Column { Name = change[1] });
                    column.Definition = change[2];
                    column.CopyDefault = change.Length > 3 && change[3].Length > 0 && change[2].Contains("NOT NULL") ? change[3] : null;
                    break;
                }
                case "AddForeignKey":
                    foreignKeys.Add(new ForeignKey
                    {
                        Principal = change[1],
                        From = List(change[2]),
                        To = List(change[3]),
                        OnDelete = change[4] == "1" ? "CASCADE" : null,
                    });
                    break;
                case "DropForeignKey":
                {
                    var from = List(change[2]);
                    // SQL Server Compact drops a constraint by its name. Here the key is matched
                    // by principal table and by the dependent columns in the same order, ignoring
                    // case. A key that is not found throws, unlike a column to drop that is
                    // missing, which is skipped.
                    if (foreignKeys.RemoveAll(fk => string.Equals(fk.Principal, change[1], StringComparison.OrdinalIgnoreCase) && SameColumns(fk.From, from)) == 0)
                        throw new InvalidOperationException($"Table '{table}' has no foreign key ({change[2]}) to '{change[1]}'.");
                    break;
                }
                case "AddPrimaryKey":
                {
                    var keys = List(change[1]);
                    for (int i = 0; i < keys.Count; i++)
                        Find(keys[i]).KeyPosition = i + 1;
                    break;
                }
                case "DropPrimaryKey":
                    foreach (var column in columns)
                        column.KeyPosition = 0;
                    // In SQL Server Compact, dropping the primary key leaves an IDENTITY column
                    // counting on. Here the rebuilt table loses AUTOINCREMENT, so the former key
                    // column is written with its plain declared type and the sequence counter is
                    // not carried over.
                    autoIncrement = false;
                    break;
                default:
                    throw new InvalidOperationException($"Unknown table change '{change[0]}'.");
            }
        }

        private static string Definition(Column column)
        {
            if (column.Definition != null)
                return column.Definition;
            return column.Type + (column.NotNull ? " NOT NULL" : "") + (column.Default != null ? " DEFAULT " + column.Default : "");
        }

        private static string Action(string on, string action) =>
            string.IsNullOrEmpty(action) || action.Equals("NO ACTION", StringComparison.OrdinalIgnoreCase) ? "" : $" ON {on} {action}";

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        private static List<object[]> Query(DbCommand on, string sql, string value)
        {
            using (var command = on.Connection.CreateCommand())
            {
                command.Transaction = on.Transaction;
                command.CommandText = sql;
                AddParameter(command, "@p0", value);
                var rows = new List<object[]>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                }
                return rows;
            }
        }
    }
}
