// Stands in for EF6's SqlCeMigrationSqlGenerator: turns migration operations into SQLite SQL.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// SQLite has no schemas ("dbo." is dropped), index names are per database (so an index is named
    /// Table_Index), and on SQLite 3.40 a column or constraint can't be altered or dropped in place:
    /// those operations become a <see cref="SqliteTableRebuild"/> directive that
    /// <see cref="SqlCeCommandInterceptor"/> expands, when it runs, into the table-rebuild steps for
    /// the table as it is then. A migration that rebuilds or drops tables runs with foreign key
    /// enforcement off, so that dropping the old copy of a table deletes nothing through cascades.
    /// A column is added the same way, so that adding one the table already has alters it instead;
    /// and given SQL is marked (<see cref="SqlCeCommandInterceptor"/> skips an UPDATE of a table or
    /// column that is not there).
    /// </summary>
    public class SqliteMigrationSqlGenerator : MigrationSqlGenerator
    {
        private List<MigrationStatement> _statements;
        private string _manifestToken;

        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            _statements = new List<MigrationStatement>();
            _manifestToken = providerManifestToken;
            var operations = migrationOperations.ToList();

            // Foreign keys added right after their table is created go into its CREATE TABLE.
            var inline = new Dictionary<CreateTableOperation, List<AddForeignKeyOperation>>();
            var created = new Dictionary<string, CreateTableOperation>(StringComparer.OrdinalIgnoreCase);
            var folded = new HashSet<AddForeignKeyOperation>();
            foreach (var operation in operations)
            {
                if (operation is CreateTableOperation createTable)
                {
                    created[Name(createTable.Name)] = createTable;
                    inline[createTable] = new List<AddForeignKeyOperation>();
                }
                else if (operation is AddForeignKeyOperation addForeignKey && created.TryGetValue(Name(addForeignKey.DependentTable), out var owner))
                {
                    inline[owner].Add(addForeignKey);
                    folded.Add(addForeignKey);
                }
                else if (operation is DropTableOperation dropTable)
                {
                    created.Remove(Name(dropTable.Name));
                }
            }

            foreach (var operation in operations)
            {
                switch (operation)
                {
                    case CreateTableOperation o: GenerateCreateTable(o, inline[o]); break;
                    case DropTableOperation o: Statement($"DROP TABLE {Quote(o.Name)}"); break;
                    case RenameTableOperation o: Statement($"ALTER TABLE {Quote(o.Name)} RENAME TO {Quote(o.NewName)}"); break;
                    case AddColumnOperation o: GenerateAddColumn(o); break;
                    case DropColumnOperation o: Rebuild(o.Table, "DropColumn", o.Name); break;
                    case AlterColumnOperation o:
                        Rebuild(o.Table, "AlterColumn", o.Column.Name, ColumnDefinition(o.Column, inlinePrimaryKey: false), DefaultLiteral(o.Column) ?? "");
                        break;
                    case RenameColumnOperation o: Statement($"ALTER TABLE {Quote(o.Table)} RENAME COLUMN {Quote(o.Name)} TO {Quote(o.NewName)}"); break;
                    case CreateIndexOperation o:
                        Statement($"CREATE {(o.IsUnique ? "UNIQUE " : "")}INDEX {IndexName(o.Table, o.Name)} ON {Quote(o.Table)} ({QuoteList(o.Columns)})");
                        break;
                    case DropIndexOperation o: Statement($"DROP INDEX {IndexName(o.Table, o.Name)}"); break;
                    case AddForeignKeyOperation o:
                        if (!folded.Contains(o))
                            Rebuild(o.DependentTable, "AddForeignKey", Name(o.PrincipalTable), string.Join(",", o.DependentColumns),
                                string.Join(",", o.PrincipalColumns), o.CascadeDelete ? "1" : "0");
                        break;
                    case DropForeignKeyOperation o:
                        if (o.DependentColumns.Count == 0)
                            throw new NotSupportedException($"DropForeignKey on {o.DependentTable} needs the dependent columns, not only the name '{o.Name}'.");
                        Rebuild(o.DependentTable, "DropForeignKey", Name(o.PrincipalTable), string.Join(",", o.DependentColumns));
                        break;
                    case AddPrimaryKeyOperation o: Rebuild(o.Table, "AddPrimaryKey", string.Join(",", o.Columns)); break;
                    case DropPrimaryKeyOperation o: Rebuild(o.Table, "DropPrimaryKey"); break;
                    // SqlCeMigrationSqlGenerator emits the given SQL exactly as written. This stub
                    // passes it through SqlCeDialect.ToSqlite and prefixes SqlCeDialect.GivenSql,
                    // while still honouring SuppressTransaction.
                    case SqlOperation o: Statement(SqlCeDialect.GivenSql + SqlCeDialect.ToSqlite(o.Sql), o.SuppressTransaction); break;
                    case HistoryOperation o: GenerateHistory(o); break;
                    case UpdateDatabaseOperation _: break;
                    default:
                        throw new NotSupportedException($"The SQLite migration SQL generator does not handle {operation.GetType().Name}.");
                }
            }

            // Foreign key enforcement can only change outside a transaction.
            if (operations.Any(o => o is DropTableOperation) || _statements.Any(s => SqliteTableRebuild.IsDirective(s.Sql)))
            {
                _statements.Insert(0, new MigrationStatement { Sql = "PRAGMA foreign_keys = OFF", SuppressTransaction = true });
                _statements.Add(new MigrationStatement { Sql = "PRAGMA foreign_keys = ON", SuppressTransaction = true });
            }
            return _statements;
        }

        private void Statement(string sql, bool suppressTransaction = false) =>
            _statements.Add(new MigrationStatement { Sql = sql, SuppressTransaction = suppressTransaction });

        private void Rebuild(string table, params string[] change)
        {
            // Changes to one table in a row share a single rebuild.
            var last = _statements.LastOrDefault();
            if (last != null && SqliteTableRebuild.IsDirectiveFor(last.Sql, Name(table)))
                last.Sql = SqliteTableRebuild.AddChange(last.Sql, change);
            else
                Statement(SqliteTableRebuild.AddChange(SqliteTableRebuild.Directive(Name(table)), change));
        }

        private void GenerateCreateTable(CreateTableOperation operation, List<AddForeignKeyOperation> foreignKeys)
        {
            var keyColumns = operation.PrimaryKey?.Columns.ToList() ?? new List<string>();
            var identityKey = keyColumns.Count == 1
                ? operation.Columns.FirstOrDefault(c => c.IsIdentity && c.Name == keyColumns[0] && IsInteger(c))
                : null;

            var lines = operation.Columns.Select(c => "  " + Quote(c.Name) + " " + ColumnDefinition(c, inlinePrimaryKey: c == identityKey)).ToList();
            if (keyColumns.Count > 0 && identityKey == null)
                lines.Add($"  PRIMARY KEY ({QuoteList(keyColumns)})");
            lines.AddRange(foreignKeys.Select(fk => "  " + ForeignKeyClause(fk.DependentColumns, fk.PrincipalTable, fk.PrincipalColumns, fk.CascadeDelete)));

            Statement($"CREATE TABLE {Quote(operation.Name)} (\n{string.Join(",\n", lines)}\n)");
        }

        private void GenerateAddColumn(AddColumnOperation operation)
        {
            var column = operation.Column;
            // A NOT NULL column needs a default to be added to a table that has rows.
            var definition = ColumnDefinition(column, inlinePrimaryKey: false);
            var defaultValue = DefaultLiteral(column);
            if (column.IsNullable == false && defaultValue == null && !column.IsIdentity)
                definition += " DEFAULT " + (defaultValue = Literal(column.ClrDefaultValue));
            Rebuild(operation.Table, "AlterColumn", column.Name, definition, defaultValue ?? "");
        }

        private void GenerateHistory(HistoryOperation operation)
        {
            var services = SqliteProviderServices.Instance;
            var manifest = services.GetProviderManifest(_manifestToken);
            foreach (var tree in operation.CommandTrees)
            {
                using (var command = services.CreateCommandDefinition(manifest, tree).CreateCommand())
                {
                    // Migration statements carry no parameters, so values are written into the text.
                    var sql = command.CommandText;
                    foreach (var parameter in command.Parameters.Cast<DbParameter>().OrderByDescending(p => p.ParameterName.Length))
                    {
                        var name = parameter.ParameterName.StartsWith("@", StringComparison.Ordinal) ? parameter.ParameterName : "@" + parameter.ParameterName;
                        sql = sql.Replace(name, Literal(parameter.Value));
                    }
                    Statement(sql);
                }
            }
        }

        internal static string ColumnDefinition(ColumnModel column, bool inlinePrimaryKey)
        {
            var sb = new StringBuilder();
            if (inlinePrimaryKey)
            {
                // Only INTEGER PRIMARY KEY is SQLite's own row id; AUTOINCREMENT never hands out a
                // deleted row's id again, as an identity column does.
                sb.Append("INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT");
                return sb.ToString();
            }
            sb.Append(StoreType(column));
            if (column.IsNullable == false)
                sb.Append(" NOT NULL");
            var defaultValue = DefaultLiteral(column);
            if (defaultValue != null)
                sb.Append(" DEFAULT ").Append(defaultValue);
            return sb.ToString();
        }

        private static string DefaultLiteral(ColumnModel column)
        {
            if (!string.IsNullOrWhiteSpace(column.DefaultValueSql))
                return "(" + column.DefaultValueSql + ")";
            return column.DefaultValue != null ? Literal(column.DefaultValue) : null;
        }

        private static bool IsInteger(ColumnModel column) =>
            column.Type == PrimitiveTypeKind.Int64 || column.Type == PrimitiveTypeKind.Int32 || column.Type == PrimitiveTypeKind.Int16;

        /// <summary>Declared types that System.Data.SQLite reads back as the CLR type of the column.</summary>
        private static string StoreType(ColumnModel column)
        {
            if (!string.IsNullOrWhiteSpace(column.StoreType))
                return column.StoreType + Length(column);
            if (column.IsTimestamp)
                return "blob";
            switch (column.Type)
            {
                case PrimitiveTypeKind.Binary: return "blob";
                case PrimitiveTypeKind.Boolean: return "bit";
                case PrimitiveTypeKind.Byte: return "tinyint";
                case PrimitiveTypeKind.SByte: return "smallint";
                case PrimitiveTypeKind.Int16: return "smallint";
                case PrimitiveTypeKind.Int32: return "int";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Single: return "real";
                case PrimitiveTypeKind.Double: return "float";
                case PrimitiveTypeKind.Decimal:
                    return string.Format(CultureInfo.InvariantCulture, "decimal({0},{1})", column.Precision ?? 18, column.Scale ?? 2);
                case PrimitiveTypeKind.DateTime: return "datetime";
                case PrimitiveTypeKind.DateTimeOffset: return "datetimeoffset";
                case PrimitiveTypeKind.Time: return "time";
                case PrimitiveTypeKind.Guid: return "uniqueidentifier";
                case PrimitiveTypeKind.String:
                    return (column.IsFixedLength == true ? "nchar" : "nvarchar") + Length(column);
                default:
                    throw new NotSupportedException($"Column {column.Name}: no SQLite type for {column.Type}.");
            }
        }

        private static string Length(ColumnModel column) =>
            column.MaxLength.HasValue ? string.Format(CultureInfo.InvariantCulture, "({0})", column.MaxLength.Value) : "";

        internal static string ForeignKeyClause(IEnumerable<string> dependentColumns, string principalTable, IEnumerable<string> principalColumns, bool cascadeDelete)
        {
            var principal = principalColumns?.ToList() ?? new List<string>();
            return $"FOREIGN KEY ({QuoteList(dependentColumns)}) REFERENCES {Quote(principalTable)}"
                + (principal.Count > 0 ? $" ({QuoteList(principal)})" : "")
                + (cascadeDelete ? " ON DELETE CASCADE" : "");
        }

        /// <summary>"dbo.Table" is "Table": SQLite has no schemas.</summary>
        internal static string Name(string name)
        {
            var dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : name;
        }

        internal static string Quote(string name) => "\"" + Name(name).Replace("\"", "\"\"") + "\"";

        private static string QuoteList(IEnumerable<string> names) => string.Join(", ", names.Select(n => "\"" + n.Replace("\"", "\"\"") + "\""));

        /// <summary>Index names are per database in SQLite, so each carries its table's name.</summary>
        private static string IndexName(string table, string index) => Quote(Name(table) + "_" + index);

        internal static string Literal(object value)
        {
            switch (value)
            {
                case null: return "NULL";
                case DBNull _: return "NULL";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "1" : "0";
                case byte[] bytes: return "X'" + string.Concat(bytes.Select(x => x.ToString("X2", CultureInfo.InvariantCulture))) + "'";
                case Guid g: return Literal(g.ToByteArray());
                case DateTime d: return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
                case DateTimeOffset d: return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture) + "'";
                case TimeSpan t: return "'" + t.ToString("c", CultureInfo.InvariantCulture) + "'";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return Literal(value.ToString());
            }
        }
    }
}
