// The T-SQL that Imaging.SQL sends, carried over to SQLite: N'..' literals, SELECT TOP n,
// CAST(x AS uniqueidentifier), DATEADD(day, n, date), date literals without leading zeros, and
// the batches "DECLARE @X ... SET @X = ... IF ... BEGIN ... END" run statement by statement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class TSql
    {
        readonly SqliteConnection _db;
        readonly Dictionary<string, object> _values;
        readonly Action<SqliteDataReader> _result;

        public TSql(SqliteConnection db, Dictionary<string, object> values, Action<SqliteDataReader> result)
        {
            _db = db;
            _values = values;
            _result = result;
        }

        public static string FormatDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// DATEADD in days, the one unit the library uses.
        /// </summary>
        public static string DateAdd(string unit, long n, string date)
        {
            // SQL Server's DATEADD takes many units, such as year, month or hour, but this stub
            // serves only day and throws a FormatException for any other unit.
            if (unit.ToLowerInvariant() != "day")
                throw new FormatException("DATEADD unit " + unit + " is not served");
            return FormatDate(DateTime.Parse(date, CultureInfo.InvariantCulture).AddDays(n));
        }

        /// <summary>
        /// The position of the quote that closes the literal opened at start ('' stays inside).
        /// </summary>
        static int LiteralEnd(string text, int start)
        {
            int i = start + 1;
            while (i < text.Length && !(text[i] == '\'' && (i + 1 >= text.Length || text[i + 1] != '\'')))
                i += text[i] == '\'' ? 2 : 1;
            return Math.Min(i, text.Length - 1);
        }

        /// <summary>
        /// The words of the text outside string literals and parentheses, with their positions.
        /// </summary>
        static List<KeyValuePair<int, string>> TopWords(string text)
        {
            List<KeyValuePair<int, string>> words = new List<KeyValuePair<int, string>>();
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                {
                    i = LiteralEnd(text, i);
                    continue;
                }
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (char.IsLetter(c) || c == '@' || c == '_')
                {
                    int start = i;
                    while (i + 1 < text.Length && (char.IsLetterOrDigit(text[i + 1]) || text[i + 1] == '_' || text[i + 1] == '@')) i++;
                    if (depth == 0)
                        words.Add(new KeyValuePair<int, string>(start, text.Substring(start, i - start + 1).ToUpperInvariant()));
                }
            }
            return words;
        }

        public void RunBatch(string text)
        {
            string head = text.TrimStart().ToUpperInvariant();
            if (head.StartsWith("DECLARE") || head.StartsWith("IF"))
                RunBlock(text);
            else
                Statement(text);
        }

        void RunBlock(string text)
        {
            List<KeyValuePair<int, string>> words = TopWords(text);
            for (int i = 0; i < words.Count;)
            {
                string word = words[i].Value;
                int start = words[i].Key;
                if (word == "IF")
                {
                    // An IF here must be followed by BEGIN ... END, and the search for BEGIN has
                    // no bound. SQL Server also takes an IF whose body is a single statement
                    // without BEGIN.
                    int begin = i + 1;
                    while (words[begin].Value != "BEGIN") begin++;
                    int end = begin + 1;
                    for (int nesting = 1; ; end++)
                    {
                        if (words[end].Value == "BEGIN" || words[end].Value == "CASE") nesting++;
                        else if (words[end].Value == "END" && --nesting == 0) break;
                    }
                    string condition = text.Substring(start + 2, words[begin].Key - start - 2);
                    int bodyStart = words[begin].Key + 5;
                    if (Convert.ToInt64(Scalar("SELECT CASE WHEN " + condition + " THEN 1 ELSE 0 END")) == 1)
                        RunBlock(text.Substring(bodyStart, words[end].Key - bodyStart));
                    i = end + 1;
                    continue;
                }

                // A statement runs to the next DECLARE, IF or "SET @".
                int next = i + 1;
                while (next < words.Count && !(words[next].Value == "DECLARE" || words[next].Value == "IF" ||
                       (words[next].Value == "SET" && next + 1 < words.Count && words[next + 1].Value.StartsWith("@"))))
                    next++;
                int stop = next < words.Count ? words[next].Key : text.Length;
                string statement = text.Substring(start, stop - start);

                if (word == "DECLARE")
                {
                    // Only the variable's name is kept, set to null when it is new. A type or an
                    // initializer such as "= 5" is ignored, whereas SQL Server assigns the initial
                    // value.
                    if (!_values.ContainsKey(words[i + 1].Value))
                        _values[words[i + 1].Value] = DBNull.Value;
                }
                else if (word == "SET" && words[i + 1].Value.StartsWith("@"))
                    _values[words[i + 1].Value] = Scalar("SELECT " + statement.Substring(statement.IndexOf('=') + 1));
                else
                    Statement(statement);
                i = next;
            }
        }

        object Scalar(string query)
        {
            using (SqliteCommand command = Command(query))
                return command.ExecuteScalar() ?? DBNull.Value;
        }

        void Statement(string statement)
        {
            using (SqliteCommand command = Command(statement))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                do
                    _result(reader);
                while (reader.NextResult());
            }
        }

        SqliteCommand Command(string text)
        {
            SqliteCommand command = _db.CreateCommand();
            command.CommandText = Translate(text);
            foreach (Match m in Regex.Matches(Skeleton(command.CommandText, new List<string>()), @"@\w+"))
            {
                if (command.Parameters.Contains(m.Value))
                    continue;
                object value;
                command.Parameters.AddWithValue(m.Value, _values.TryGetValue(m.Value, out value) ? value : DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// The text with each string literal replaced by a numbered mark, so that rewrites never
        /// touch a literal; the literals go to the list.
        /// </summary>
        static string Skeleton(string text, List<string> literals)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '\'')
                {
                    s.Append(text[i]);
                    continue;
                }
                int start = i;
                i = LiteralEnd(text, i);
                literals.Add(text.Substring(start, i - start + 1));
                s.Append('\u0001').Append(literals.Count - 1).Append('\u0001');
            }
            return s.ToString();
        }

        static readonly Regex DateLiteral = new Regex(@"^'(\d{4})-(\d{1,2})-(\d{1,2})(?: (\d{1,2}):(\d{1,2}):(\d{1,2})(?:\.(\d{1,3}))?)?'$");

        public static string Translate(string text)
        {
            List<string> literals = new List<string>();
            string s = Skeleton(text, literals);
            s = Regex.Replace(s, @"(?<![\w@])[Nn](?=\u0001)", "");
            // The cast yields plain text, so no GUID is checked. The values are also compared as
            // SQLite text, which is case-sensitive, while SQL Server compares uniqueidentifier
            // values without regard to case.
            s = Regex.Replace(s, @"\bAS\s+uniqueidentifier\b", "AS TEXT", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bDATEADD\s*\(\s*(\w+)\s*,", "DATEADD('$1',", RegexOptions.IgnoreCase);
            // TOP is rewritten only when the query starts with "SELECT TOP n". Parenthesized TOP
            // (n) and TOP in a subquery pass through unchanged, though SQL Server accepts both.
            Match top = Regex.Match(s, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
                s = "SELECT " + s.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;

            return Regex.Replace(s, "\u0001(\\d+)\u0001", m =>
            {
                string literal = literals[int.Parse(m.Groups[1].Value)];
                Match d = DateLiteral.Match(literal);
                if (!d.Success)
                    return literal;
                Func<int, int> g = k => d.Groups[k].Success ? int.Parse(d.Groups[k].Value.PadRight(k == 7 ? 3 : 1, '0')) : 0;
                return "'" + FormatDate(new DateTime(g(1), g(2), g(3), g(4), g(5), g(6), g(7))) + "'";
            });
        }
    }
}
