/*
 * Part of the stand-in for SQL Server (see SqlServerStandInFactory): rewrites the SQL Server forms
 * that the program's SQL uses into PostgreSQL, and leaves everything else as written:
 *   [name]                                  -> name ([Group], reserved in PostgreSQL, -> "group")
 *   dbo.Name                                -> Name
 *   WITH (NOLOCK)                           -> (dropped)
 *   GETDATE(), CURRENT_TIMESTAMP            -> LOCALTIMESTAMP
 *   GETUTCDATE()                            -> (NOW() AT TIME ZONE 'UTC')
 *   DATEADD(unit, n, d)                     -> ((d) + (n) * INTERVAL '1 unit')
 *   DATEDIFF(unit, a, b)                    -> the number of unit boundaries between a and b
 *   SELECT alias = expr                     -> SELECT expr AS alias
 *   SELECT TOP n ...                        -> SELECT ... LIMIT n
 *   IF cond INSERT INTO t (...) VALUES (v)  -> INSERT INTO t (...) SELECT v WHERE cond
 *   MERGE ... UPDATE SET Target.col = ...   -> MERGE ... UPDATE SET col = ... (PostgreSQL 15 runs MERGE)
 *   UPDATE t SET t.c = ... FROM t JOIN x ON c WHERE w -> UPDATE t SET c = ... FROM x WHERE c AND (w)
 *   DELETE [FROM] t FROM t JOIN x ON c WHERE w         -> DELETE FROM t USING x WHERE c AND (w)
 * String literals, quoted names and comments are kept apart while rewriting and never changed.
 * Parameters stay as @name, which Npgsql accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlRewriter
    {
        private const char LiteralOpen = '\u0001';
        private const char LiteralClose = '\u0002';
        private const char GroupOpen = '\u0003';
        private const char GroupClose = '\u0004';

        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;

        private static readonly Regex Brackets = new Regex(@"\[([^\[\]\u0001\u0002]+)\]", Options);

        // The keywords that PostgreSQL does not take as a bare column name (the names schema2pg.py quotes).
        private static readonly HashSet<string> Reserved = new HashSet<string>((
            "all analyse analyze and any array as asc asymmetric authorization binary both case cast check collate collation column "
            + "concurrently constraint create cross current_catalog current_date current_role current_schema current_time "
            + "current_timestamp current_user default deferrable desc distinct do else end except false fetch for foreign freeze "
            + "from full grant group having ilike in initially inner intersect into is isnull join lateral leading left like limit "
            + "localtime localtimestamp natural not notnull null offset on only or order outer overlaps placing primary references "
            + "returning right select session_user similar some symmetric table tablesample then to trailing true union unique user "
            + "using variadic verbose when where window with").Split(' '), StringComparer.OrdinalIgnoreCase);
        private static readonly Regex DboPrefix = new Regex(@"\bdbo\s*\.\s*", Options);
        private static readonly Regex NoLock = new Regex(@"\bWITH\s*\(\s*NOLOCK\s*\)", Options);
        private static readonly Regex CurrentTimestamp = new Regex(@"\bCURRENT_TIMESTAMP\b", Options);
        private static readonly Regex FunctionCall = new Regex(@"\b(GETDATE|GETUTCDATE|DATEADD|DATEDIFF)\s*\u0003(\d+)\u0004", Options);
        private static readonly Regex GroupToken = new Regex(@"\u0003(\d+)\u0004", Options);
        private static readonly Regex SelectList = new Regex(@"\bSELECT\b(.*?)(?=\bFROM\b|\bUNION\b|\bINTO\b|\bWHERE\b|$)", Options);
        private static readonly Regex AliasAssignment = new Regex(@"^(\s*)([A-Za-z_][A-Za-z0-9_]*)\s*=(?![=<>])\s*(.*?)(\s*)$", Options);
        private static readonly Regex Top = new Regex(@"\b(SELECT\s+(?:DISTINCT\s+)?)TOP\s*(?:(\d+)|\u0003(\d+)\u0004)\s*", Options);
        private static readonly Regex IfInsert = new Regex(@"^(\s*)IF\s+(.*?)\s*\b(INSERT\s+INTO\s+.*?)\bVALUES\s*\u0003(\d+)\u0004(.*)$", Options);
        private static readonly Regex MergeHead = new Regex(@"^\s*MERGE\s+(?:INTO\s+)?\w+\s+(?:AS\s+)?(\w+)\s+USING\b", Options);
        private static readonly Regex MergeUpdateSet = new Regex(@"\bUPDATE\s+SET\b(.*?)(?=\bWHEN\b|$)", Options);
        private static readonly Regex UpdateHead = new Regex(@"^(\s*)UPDATE\s+(\w+)\s+SET\b(.*?)(?:\bFROM\b(.*?))?(?:\bWHERE\b(.*))?$", Options);
        private static readonly Regex DeleteHead = new Regex(@"^(\s*)DELETE\s+(?:FROM\s+)?(\w+)\s+FROM\b(.*?)(?:\bWHERE\b(.*))?$", Options);
        private static readonly Regex SetQualifier = new Regex(@"^(\s*)\w+\s*\.\s*(\w+\s*=)", Options);
        private static readonly Regex JoinSeparator = new Regex(@"(,|\b(?:(?:INNER|CROSS|LEFT|RIGHT|FULL)\s+)?(?:OUTER\s+)?JOIN\b)", Options);
        private static readonly Regex OnKeyword = new Regex(@"\bON\b", Options);

        /// <summary>
        /// Gives the PostgreSQL form of a SQL Server command text.
        /// </summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return sql;
            }

            var literals = new List<string>();
            string text = MaskLiterals(sql, literals);

            text = Brackets.Replace(text, m => Regex.IsMatch(m.Groups[1].Value, @"^[A-Za-z_][A-Za-z0-9_]*$")
                ? (Reserved.Contains(m.Groups[1].Value) ? "\"" + m.Groups[1].Value.ToLowerInvariant() + "\"" : m.Groups[1].Value)
                : "\"" + m.Groups[1].Value + "\"");
            text = DboPrefix.Replace(text, string.Empty);
            text = NoLock.Replace(text, string.Empty);
            text = CurrentTimestamp.Replace(text, "LOCALTIMESTAMP");
            text = RewriteLevel(text);

            return Regex.Replace(text, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)]);
        }

        /// <summary>
        /// Replaces string literals, quoted names and comments by numbered tokens.
        /// </summary>
        private static string MaskLiterals(string sql, List<string> literals)
        {
            var result = new StringBuilder(sql.Length);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int end = -1;
                if (c == '\'' || c == '"')
                {
                    end = i + 1;
                    while (end < sql.Length)
                    {
                        if (sql[end] == c)
                        {
                            if (end + 1 < sql.Length && sql[end + 1] == c)
                            {
                                end += 2;
                                continue;
                            }

                            break;
                        }

                        end++;
                    }
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length - 1 : end - 1;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length - 1 : end + 1;
                }

                if (end < 0)
                {
                    result.Append(c);
                    i++;
                    continue;
                }

                end = Math.Min(end, sql.Length - 1);
                literals.Add(sql.Substring(i, end - i + 1));
                result.Append(LiteralOpen).Append(literals.Count - 1).Append(LiteralClose);
                i = end + 1;
            }

            return result.ToString();
        }

        /// <summary>
        /// Rewrites one nesting level: the inside of each parenthesised group first, then this level's
        /// function calls and statements, with the groups held as tokens so that every keyword, comma
        /// and "ON" seen here belongs to this level.
        /// </summary>
        private static string RewriteLevel(string text)
        {
            var groups = new List<string>();
            var flat = new StringBuilder();
            int depth = 0;
            int start = -1;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '(')
                {
                    if (depth++ == 0)
                    {
                        start = i;
                    }
                }
                else if (c == ')' && depth > 0)
                {
                    if (--depth == 0)
                    {
                        groups.Add("(" + RewriteLevel(text.Substring(start + 1, i - start - 1)) + ")");
                        flat.Append(GroupOpen).Append(groups.Count - 1).Append(GroupClose);
                    }
                }
                else if (depth == 0)
                {
                    flat.Append(c);
                }
            }

            if (depth > 0)
            {
                // Unbalanced: leave the rest as written.
                flat.Append(text.Substring(start));
            }

            string level = FunctionCall.Replace(flat.ToString(), m => RewriteFunction(m.Groups[1].Value, Inner(groups[int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)]), groups));

            string[] statements = level.Split(';');
            for (int i = 0; i < statements.Length; i++)
            {
                statements[i] = RewriteStatement(statements[i], groups);
            }

            level = string.Join(";", statements);
            return Unflatten(level, groups);
        }

        private static string Unflatten(string level, List<string> groups)
        {
            // Groups added by rewrites may hold tokens of other groups.
            string previous;
            do
            {
                previous = level;
                level = GroupToken.Replace(level, m => groups[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)]);
            }
            while (level != previous);

            return level;
        }

        private static string Inner(string group)
        {
            return group.Substring(1, group.Length - 2);
        }

        private static string AddGroup(List<string> groups, string inner)
        {
            groups.Add("(" + inner + ")");
            return GroupOpen.ToString() + (groups.Count - 1).ToString(CultureInfo.InvariantCulture) + GroupClose;
        }

        private static string RewriteFunction(string name, string arguments, List<string> groups)
        {
            List<string> args = SplitArguments(arguments);
            switch (name.ToUpperInvariant())
            {
                case "GETDATE":
                    return "LOCALTIMESTAMP";
                case "GETUTCDATE":
                    return AddGroup(groups, "NOW() AT TIME ZONE 'UTC'");
                case "DATEADD":
                    return AddGroup(groups, string.Format(CultureInfo.InvariantCulture, "({2}) + ({1}) * INTERVAL '1 {0}'", DatePart(args[0]), args[1].Trim(), args[2].Trim()));
                default:
                    return AddGroup(groups, DateDiff(DatePart(args[0]), args[1].Trim(), args[2].Trim()));
            }
        }

        private static string DatePart(string part)
        {
            switch (part.Trim().ToUpperInvariant())
            {
                case "YEAR": case "YY": case "YYYY": return "year";
                case "MONTH": case "MM": case "M": return "month";
                case "WEEK": case "WK": case "WW": return "week";
                case "DAY": case "DD": case "D": return "day";
                case "HOUR": case "HH": return "hour";
                case "MINUTE": case "MI": case "N": return "minute";
                case "SECOND": case "SS": case "S": return "second";
                default: throw new NotSupportedException("The SQL Server stand-in has no date part " + part.Trim());
            }
        }

        /// <summary>
        /// SQL Server's DATEDIFF counts the unit boundaries crossed between the two dates.
        /// </summary>
        private static string DateDiff(string part, string from, string to)
        {
            switch (part)
            {
                case "year":
                    return string.Format(CultureInfo.InvariantCulture, "(EXTRACT(YEAR FROM ({1})::timestamp) - EXTRACT(YEAR FROM ({0})::timestamp))::int", from, to);
                case "month":
                    return string.Format(CultureInfo.InvariantCulture, "((EXTRACT(YEAR FROM ({1})::timestamp) - EXTRACT(YEAR FROM ({0})::timestamp)) * 12 + EXTRACT(MONTH FROM ({1})::timestamp) - EXTRACT(MONTH FROM ({0})::timestamp))::int", from, to);
                case "week":
                    // Weeks begin on Sunday.
                    return string.Format(CultureInfo.InvariantCulture, "((({1})::date - EXTRACT(DOW FROM ({1})::timestamp)::int) - (({0})::date - EXTRACT(DOW FROM ({0})::timestamp)::int)) / 7", from, to);
                default:
                    int seconds = part == "day" ? 86400 : part == "hour" ? 3600 : part == "minute" ? 60 : 1;
                    return string.Format(CultureInfo.InvariantCulture, "(EXTRACT(EPOCH FROM DATE_TRUNC('{0}', ({2})::timestamp) - DATE_TRUNC('{0}', ({1})::timestamp)) / {3})::int", part, from, to, seconds);
            }
        }

        /// <summary>
        /// Splits a parameter list at the commas outside parentheses.
        /// </summary>
        private static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            int depth = 0;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(')
                {
                    depth++;
                }
                else if (text[i] == ')')
                {
                    depth--;
                }
                else if (text[i] == ',' && depth == 0)
                {
                    result.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }

            result.Add(text.Substring(start));
            return result;
        }

        private static string RewriteStatement(string statement, List<string> groups)
        {
            statement = SelectList.Replace(statement, m => m.Value.Substring(0, m.Groups[1].Index - m.Index) + string.Join(",", m.Groups[1].Value.Split(',').Select(item => AliasAssignment.Replace(item, "$1$3 AS $2$4"))));

            Match top = Top.Match(statement);
            if (top.Success)
            {
                string count = top.Groups[2].Success ? top.Groups[2].Value : Inner(groups[int.Parse(top.Groups[3].Value, CultureInfo.InvariantCulture)]);
                statement = statement.Substring(0, top.Index) + top.Groups[1].Value + statement.Substring(top.Index + top.Length);
                statement = statement.TrimEnd() + " LIMIT " + count.Trim();
            }

            Match ifInsert = IfInsert.Match(statement);
            if (ifInsert.Success)
            {
                statement = ifInsert.Groups[1].Value + ifInsert.Groups[3].Value + "SELECT " + Inner(groups[int.Parse(ifInsert.Groups[4].Value, CultureInfo.InvariantCulture)])
                    + " WHERE " + ifInsert.Groups[2].Value + ifInsert.Groups[5].Value;
            }

            if (MergeHead.IsMatch(statement))
            {
                statement = MergeUpdateSet.Replace(statement, m => "UPDATE SET" + StripSetQualifiers(m.Groups[1].Value));
            }

            Match update = UpdateHead.Match(statement);
            if (update.Success)
            {
                statement = RewriteUpdate(update);
            }

            Match delete = DeleteHead.Match(statement);
            if (delete.Success)
            {
                statement = RewriteDelete(delete);
            }

            return statement;
        }

        private static string StripSetQualifiers(string setList)
        {
            return string.Join(",", setList.Split(',').Select(item => SetQualifier.Replace(item, "$1$2")));
        }

        private static string RewriteUpdate(Match update)
        {
            string target = update.Groups[2].Value;
            string setList = StripSetQualifiers(update.Groups[3].Value);
            string where = update.Groups[5].Success ? update.Groups[5].Value.Trim() : null;
            FromClause from = update.Groups[4].Success ? FromClause.Parse(update.Groups[4].Value, target) : null;
            if (from == null)
            {
                // No FROM list to move: only the SET list changes.
                Group set = update.Groups[3];
                return update.Value.Substring(0, set.Index - update.Index) + setList + update.Value.Substring(set.Index - update.Index + set.Length);
            }

            return update.Groups[1].Value + "UPDATE " + from.Target + " SET" + setList.TrimEnd()
                + (from.Others.Count > 0 ? " FROM " + string.Join(", ", from.Others) : string.Empty)
                + from.Where(where);
        }

        private static string RewriteDelete(Match delete)
        {
            string target = delete.Groups[2].Value;
            string where = delete.Groups[4].Success ? delete.Groups[4].Value.Trim() : null;
            FromClause from = FromClause.Parse(delete.Groups[3].Value, target);
            if (from == null)
            {
                return delete.Value;
            }

            return delete.Groups[1].Value + "DELETE FROM " + from.Target
                + (from.Others.Count > 0 ? " USING " + string.Join(", ", from.Others) : string.Empty)
                + from.Where(where);
        }

        /// <summary>
        /// The FROM list of a SQL Server UPDATE or DELETE: the target table, the other tables, and the
        /// join conditions, which PostgreSQL takes in the WHERE clause.
        /// </summary>
        private sealed class FromClause
        {
            public string Target;
            public readonly List<string> Others = new List<string>();
            public readonly List<string> Conditions = new List<string>();

            public static FromClause Parse(string text, string target)
            {
                var pieces = new List<string>();
                int last = 0;
                foreach (Match separator in JoinSeparator.Matches(text))
                {
                    string kind = separator.Value.Trim().ToUpperInvariant();
                    if (kind.StartsWith("LEFT", StringComparison.Ordinal) || kind.StartsWith("RIGHT", StringComparison.Ordinal) || kind.StartsWith("FULL", StringComparison.Ordinal))
                    {
                        return null;
                    }

                    pieces.Add(text.Substring(last, separator.Index - last));
                    last = separator.Index + separator.Length;
                }

                pieces.Add(text.Substring(last));

                var result = new FromClause();
                foreach (string piece in pieces)
                {
                    Match on = OnKeyword.Match(piece);
                    string table = (on.Success ? piece.Substring(0, on.Index) : piece).Trim();
                    if (on.Success)
                    {
                        result.Conditions.Add(piece.Substring(on.Index + on.Length).Trim());
                    }

                    string[] words = table.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    string alias = words.Length > 1 ? words[words.Length - 1] : null;
                    bool isTarget = result.Target == null
                        && (string.Equals(words[0], target, StringComparison.OrdinalIgnoreCase) || string.Equals(alias, target, StringComparison.OrdinalIgnoreCase));
                    if (isTarget)
                    {
                        result.Target = alias != null ? words[0] + " AS " + alias : words[0];
                    }
                    else
                    {
                        result.Others.Add(table);
                    }
                }

                return result.Target == null ? null : result;
            }

            public string Where(string where)
            {
                var all = this.Conditions.Select(c => "(" + c + ")").ToList();
                if (!string.IsNullOrEmpty(where))
                {
                    all.Add("(" + where + ")");
                }

                return all.Count > 0 ? " WHERE " + string.Join(" AND ", all) : string.Empty;
            }
        }
    }
}
