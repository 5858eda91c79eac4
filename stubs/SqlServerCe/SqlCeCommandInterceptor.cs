// Stands in for SQL Server Compact's command layer: SQL in its dialect, and table rebuilds, carried over to SQLite as commands run.
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Every command Entity Framework sends to SQLite passes here: the migrations' given SQL and
    /// their raw <c>Database.SqlQuery</c> / <c>ExecuteSqlCommand</c> calls (INFORMATION_SCHEMA
    /// probes, <c>SET t.col</c>, <c>+</c> on strings) are translated by <see cref="SqlCeDialect"/>,
    /// and table-rebuild directives from <see cref="SqliteMigrationSqlGenerator"/> are expanded.
    /// </summary>
    public class SqlCeCommandInterceptor : IDbCommandInterceptor
    {
        private static void Rewrite(DbCommand command)
        {
            if (!(command is SQLiteCommand))
                return;
            var sql = command.CommandText;
            command.CommandText = SqliteTableRebuild.IsDirective(sql)
                ? SqliteTableRebuild.Expand(command, sql)
                : SqlCeDialect.ToSqlite(sql);
        }

        /// <summary>
        /// An UPDATE a migration gives as text, of a table or column the database does not have, has
        /// no values to change (SQL Server Compact's schema had it; a new database never did): it is
        /// skipped instead of failing.
        /// </summary>
        private static bool UpdatesWhatIsMissing(DbCommand command)
        {
            var sql = command.CommandText;
            if (!(command is SQLiteCommand) || !sql.StartsWith(SqlCeDialect.GivenSql, StringComparison.Ordinal)
                || !sql.Substring(SqlCeDialect.GivenSql.Length).TrimStart().StartsWith("UPDATE", StringComparison.OrdinalIgnoreCase))
                return false;
            using (var probe = command.Connection.CreateCommand())
            {
                probe.Transaction = command.Transaction;
                probe.CommandText = "EXPLAIN " + sql;
                try
                {
                    probe.ExecuteReader().Dispose();
                    return false;
                }
                catch (SQLiteException e) when (e.Message.Contains("no such table") || e.Message.Contains("no such column"))
                {
                    return true;
                }
            }
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            Rewrite(command);
            if (UpdatesWhatIsMissing(command))
                interceptionContext.Result = 0;
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) => Rewrite(command);
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) => Rewrite(command);

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }
}
