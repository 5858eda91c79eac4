// Stands in for SQL Server Compact's SQL dialect: carries the SQL that migrations give as text over to SQLite.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Rewrites the SQL Server Compact forms found in the migrations' given SQL:
    /// <c>UPDATE t SET t.col = …</c> (SQLite takes no qualifier on a SET target), <c>+</c> beside a
    /// string literal (SQLite joins strings with <c>||</c>), and <c>INFORMATION_SCHEMA.TABLES</c> /
    /// <c>INFORMATION_SCHEMA.COLUMNS</c> (answered from sqlite_master and pragma_table_info, names
    /// compared without regard to case as SQL Server Compact does). Anything else is left as written,
    /// so SQL that is already SQLite's passes unchanged.
    /// </summary>
    internal static class SqlCeDialect
    {
        /// <summary>Starts the SQL a migration gives as text (a comment, so SQLite reads past it).</summary>
        public const string GivenSql = "-- given SQL\n";

        private const string TablesView =
            "(SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE " +
            "FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!')";

        /// <summary>
        /// COLUMNS here yields only eight columns, and DATA_TYPE is the type text as declared in
        /// SQLite, length included (for example nvarchar(100)). SQL Server Compact's
        /// INFORMATION_SCHEMA.COLUMNS instead gives the bare type name and also carries columns
        /// such as CHARACTER_MAXIMUM_LENGTH, which a query cannot select from this view.
        /// </summary>
        private const string ColumnsView =
            "(SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, " +
            "p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, " +
            "p.type AS DATA_TYPE FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p " +
            "WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite!_%' ESCAPE '!')";

        public static string ToSqlite(string sql)
        {
            if (string.IsNullOrEmpty(sql) || !MayNeedTranslation(sql))
                return sql;

            var tokens = Tokenize(sql);
            ReplaceInformationSchema(tokens);
            UnqualifySetTargets(tokens);
            JoinStringsWithPipes(tokens);
            return string.Concat(tokens.Select(t => t.Text));
        }

        private static bool MayNeedTranslation(string sql) =>
            sql.IndexOf('+') >= 0
            || sql.IndexOf("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) >= 0
            || sql.IndexOf("UPDATE", StringComparison.OrdinalIgnoreCase) >= 0;

        private enum Kind { Space, Comment, Literal, Identifier, Word, Number, Symbol }

        private sealed class Token
        {
            public Kind Kind;
            public string Text;
            public Token(Kind kind, string text) { Kind = kind; Text = text; }
            public bool IsWord(string word) => Kind == Kind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
            public bool IsSymbol(string symbol) => Kind == Kind.Symbol && Text == symbol;
            public bool IsName => Kind == Kind.Word || Kind == Kind.Identifier;
            public bool IsBlank => Kind == Kind.Space || Kind == Kind.Comment;
        }

        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                Kind kind;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    kind = Kind.Space;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    kind = Kind.Comment;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    kind = Kind.Comment;
                }
                else if (c == '\'' || c == '"' || c == '[' || c == '`')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close)
                        {
                            // A doubled quote stands for one quote inside the literal or name.
                            if (close != ']' && i + 1 < sql.Length && sql[i + 1] == close) { i += 2; continue; }
                            i++;
                            break;
                        }
                        i++;
                    }
                    kind = c == '\'' ? Kind.Literal : Kind.Identifier;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '$' || c == '#')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$' || sql[i] == '#')) i++;
                    kind = Kind.Word;
                }
                else if (char.IsDigit(c))
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                    kind = Kind.Number;
                }
                else
                {
                    i++;
                    kind = Kind.Symbol;
                }
                tokens.Add(new Token(kind, sql.Substring(start, i - start)));
            }
            return tokens;
        }

        private static int NextSolid(List<Token> tokens, int from)
        {
            for (int i = from; i < tokens.Count; i++)
                if (!tokens[i].IsBlank) return i;
            return -1;
        }

        private static int PreviousSolid(List<Token> tokens, int from)
        {
            for (int i = from; i >= 0; i--)
                if (!tokens[i].IsBlank) return i;
            return -1;
        }

        private static string Unquote(Token token) =>
            token.Kind == Kind.Identifier ? token.Text.Substring(1, token.Text.Length - 2) : token.Text;

        /// <summary>INFORMATION_SCHEMA.TABLES / .COLUMNS become subqueries over SQLite's catalog.</summary>
        private static void ReplaceInformationSchema(List<Token> tokens)
        {
            for (int i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].IsName || !string.Equals(Unquote(tokens[i]), "INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
                    continue;
                int dot = NextSolid(tokens, i + 1);
                if (dot < 0 || !tokens[dot].IsSymbol(".")) continue;
                int view = NextSolid(tokens, dot + 1);
                if (view < 0 || !tokens[view].IsName) continue;

                string name = Unquote(tokens[view]).ToUpperInvariant();
                string replacement = name == "TABLES" ? TablesView : name == "COLUMNS" ? ColumnsView : null;
                if (replacement == null) continue;

                tokens[i] = new Token(Kind.Symbol, replacement);
                tokens.RemoveRange(i + 1, view - i);
            }
        }

        /// <summary>In UPDATE … SET, a target written as table.column loses its table part.</summary>
        private static void UnqualifySetTargets(List<Token> tokens)
        {
            for (int i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].IsWord("UPDATE")) continue;

                // Find SET at the same nesting depth.
                int depth = 0, j = i + 1;
                for (; j < tokens.Count; j++)
                {
                    if (tokens[j].IsSymbol("(")) depth++;
                    else if (tokens[j].IsSymbol(")")) depth--;
                    else if (tokens[j].IsSymbol(";")) { j = -1; break; }
                    else if (depth == 0 && tokens[j].IsWord("SET")) break;
                }
                if (j < 0 || j >= tokens.Count) continue;

                // Walk the assignment list: each item starts after SET or a comma at depth 0.
                depth = 0;
                bool atTarget = true;
                for (int k = j + 1; k < tokens.Count; k++)
                {
                    var t = tokens[k];
                    if (t.IsBlank) continue;
                    if (depth == 0 && (t.IsSymbol(";") || t.IsWord("WHERE") || t.IsWord("FROM") || t.IsWord("RETURNING")))
                        break;
                    if (atTarget)
                    {
                        atTarget = false;
                        int dot = NextSolid(tokens, k + 1);
                        int column = dot < 0 ? -1 : NextSolid(tokens, dot + 1);
                        int equals = column < 0 ? -1 : NextSolid(tokens, column + 1);
                        if (t.IsName && dot >= 0 && tokens[dot].IsSymbol(".") && column >= 0 && tokens[column].IsName
                            && equals >= 0 && tokens[equals].IsSymbol("="))
                        {
                            tokens.RemoveRange(k, column - k);
                            k--;
                            continue;
                        }
                    }
                    if (t.IsSymbol("(")) depth++;
                    else if (t.IsSymbol(")")) depth--;
                    else if (depth == 0 && t.IsSymbol(",")) atTarget = true;
                }
            }
        }

        /// <summary>A <c>+</c> with a string literal on either side joins strings: <c>||</c> in SQLite.</summary>
        private static void JoinStringsWithPipes(List<Token> tokens)
        {
            for (int i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].IsSymbol("+")) continue;
                int before = PreviousSolid(tokens, i - 1);
                int after = NextSolid(tokens, i + 1);
                // Only a + with a literal beside it becomes ||. A + between two string columns or
                // parameters therefore stays numeric addition in SQLite, unlike SQL Server
                // Compact, where + joins any two strings.
                if ((before >= 0 && tokens[before].Kind == Kind.Literal) || (after >= 0 && tokens[after].Kind == Kind.Literal))
                    tokens[i] = new Token(Kind.Symbol, "||");
            }
        }
    }
}
