// Stand-in for SQL Server: translates the T-SQL that the site sends into SQLite's dialect.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace HelpDesk.SqlServerStandIn
{
    static class TSql
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static string Translate(string sql)
        {
            // Gives local time as text in DateFormat's layout, where GETDATE returns a datetime
            // value.
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", RegexOptions.IgnoreCase);
            // last_insert_rowid() follows the last insert on the one SQLite connection that every
            // client shares, where SCOPE_IDENTITY keeps to the caller's session and scope.
            return Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
        }

        public static string Schema(string sql)
        {
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            return Translate(Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase));
        }

        public static bool Uses(string statement, string parameter)
        {
            return Regex.IsMatch(statement, Regex.Escape(parameter) + @"(?![\w@$#])", RegexOptions.IgnoreCase);
        }

        static readonly Regex StatementStart = new Regex(@"\G(SELECT|INSERT|UPDATE|DELETE|CREATE)\b", RegexOptions.IgnoreCase);

        // T-SQL lets statements follow one another without ';' ("...VALUES (...)SELECT SCOPE_IDENTITY()"):
        // a new one starts at ';' or at a statement keyword outside brackets, quotes and parentheses.
        public static List<string> Split(string sql)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote) { quote = '\0'; }
                }
                else if (c == '\'' || c == '"') { quote = c; }
                else if (c == '[') { quote = ']'; }
                else if (c == '(') { depth++; }
                else if (c == ')') { depth--; }
                else if (depth == 0 && c == ';') { Add(statements, current); continue; }
                else if (depth == 0 && (i == 0 || !(char.IsLetterOrDigit(sql[i - 1]) || "_@$#".IndexOf(sql[i - 1]) >= 0))
                         && StatementStart.IsMatch(sql, i))
                {
                    Add(statements, current);
                }
                current.Append(c);
            }
            Add(statements, current);
            return statements;
        }

        static void Add(List<string> statements, StringBuilder current)
        {
            string statement = current.ToString().Trim();
            if (statement.Length > 0) { statements.Add(statement); }
            current.Clear();
        }
    }
}
