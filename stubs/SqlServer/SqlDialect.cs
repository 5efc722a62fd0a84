// Part of the SQL Server stand-in: splits a T-SQL batch into statements and translates only the
// forms the project sends that SQLite lacks: the sysobjects lookup, TOP n, WITH (NOLOCK)/(XLOCK),
// IF @@ROWCOUNT = 0 BEGIN ... END, BEGIN/COMMIT/ROLLBACK TRANSACTION, USE [db], SET LOCK_TIMEOUT,
// PRIMARY KEY CLUSTERED, TEXTPTR/WRITETEXT/UPDATETEXT, CREATE TABLE's bracketed column types and
// (max). ROW_NUMBER() over runs in SQLite as it is.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class SqlDialect
    {
        public enum Kind { Query, UpdateElseInsert, Use, LockTimeout, Begin, Commit, Rollback, WriteText, UpdateText }

        public class Statement
        {
            public Kind Kind;
            public string Sql, Insert, Column, Pointer, Bytes, Offset;
        }

        const RegexOptions I = RegexOptions.IgnoreCase;

        public static List<Statement> Split(string batch)
        {
            List<Statement> statements = new List<Statement>();
            // Each line becomes its own statement, apart from a CREATE UNIQUE INDEX that shares a
            // line; SQL Server parses the batch as a whole and does not treat a line break as the
            // end of a statement.
            foreach (string line in SplitTopLevel(batch, "\n"))
            {
                foreach (string part in SplitTopLevel(line, " CREATE UNIQUE INDEX "))
                {
                    string sql = part.Trim();
                    if (sql != "") statements.Add(Parse(statements.Count > 0 && sql.StartsWith("[IX_") ? "CREATE UNIQUE INDEX " + sql : sql));
                }
            }
            return statements;
        }

        private static Statement Parse(string sql)
        {
            Match m;
            if ((m = Regex.Match(sql, @"^USE \[(.*)\]$", I)).Success) return new Statement { Kind = Kind.Use, Sql = m.Groups[1].Value.Replace("]]", "]") };
            if ((m = Regex.Match(sql, @"^SET LOCK_TIMEOUT (-?\d+)$", I)).Success) return new Statement { Kind = Kind.LockTimeout, Sql = m.Groups[1].Value };
            if (Regex.IsMatch(sql, @"^BEGIN TRAN(SACTION)?$", I)) return new Statement { Kind = Kind.Begin };
            if (Regex.IsMatch(sql, @"^COMMIT TRAN(SACTION)?$", I)) return new Statement { Kind = Kind.Commit };
            if (Regex.IsMatch(sql, @"^ROLLBACK TRAN(SACTION)?$", I)) return new Statement { Kind = Kind.Rollback };
            if ((m = Regex.Match(sql, @"^WRITETEXT (\S+?)\.(\[[^\]]+\]) (@\w+) (@\w+)$", I)).Success)
                return new Statement { Kind = Kind.WriteText, Sql = "[" + m.Groups[1].Value + "]", Column = m.Groups[2].Value, Pointer = m.Groups[3].Value, Bytes = m.Groups[4].Value };
            if ((m = Regex.Match(sql, @"^UPDATETEXT (\S+?)\.(\[[^\]]+\]) (@\w+) (@\w+) 0 (@\w+)$", I)).Success)
                return new Statement { Kind = Kind.UpdateText, Sql = "[" + m.Groups[1].Value + "]", Column = m.Groups[2].Value, Pointer = m.Groups[3].Value, Offset = m.Groups[4].Value, Bytes = m.Groups[5].Value };
            List<string> parts = SplitTopLevel(sql, " IF @@ROWCOUNT = 0 BEGIN ");
            if (parts.Count == 2)
            {
                string insert = Regex.Replace(parts[1].Trim(), @"\s*END$", "", I);
                return new Statement { Kind = Kind.UpdateElseInsert, Sql = Translate(parts[0]), Insert = Translate(insert) };
            }
            return new Statement { Kind = Kind.Query, Sql = Translate(sql) };
        }

        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\s*\bWITH\s*\(\s*(NOLOCK|XLOCK)\s*\)\s*", " ", I);
            // Only tables appear here, each with xtype 'U' and no other column, while SQL Server's
            // sysobjects also lists views, procedures, constraints and other objects, with many
            // more columns.
            sql = Regex.Replace(sql, @"\bfrom sysobjects\b", "FROM (SELECT name AS Name, 'U' AS xtype FROM sqlite_master WHERE type = 'table')", I);
            sql = Regex.Replace(sql, @"PRIMARY KEY CLUSTERED", "PRIMARY KEY", I);
            // A size joins its type, as SQLite reads the declared type only so, and (max) is dropped.
            if (sql.StartsWith("CREATE TABLE", StringComparison.OrdinalIgnoreCase))
                sql = Regex.Replace(sql, @"\[(bit|smallint|int|bigint|datetime|numeric|image|nvarchar)\]( (?=\(\d)| \(max\))?", "$1", I);
            // TEXTPTR takes a table's text or image column; a sub-query's column is refused.
            int sub = sql.IndexOf(" FROM (", StringComparison.OrdinalIgnoreCase);
            if (sub > 0 && sql.Substring(0, sub).IndexOf("TEXTPTR(", StringComparison.OrdinalIgnoreCase) >= 0)
                throw new InvalidOperationException("Argument data type varbinary is invalid for argument 1 of textptr function.");
            // The text pointer here is the row's rowid written as decimal text bytes, where SQL
            // Server hands back a 16-byte binary pointer.
            sql = Regex.Replace(sql, @"TEXTPTR\((\[[^\]]+\])\)", "CAST(printf('%d', rowid) AS BLOB)", I);
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", I);
            if (top.Success) sql = "SELECT" + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            return sql;
        }

        /// <summary>Splits at a separator that stands outside quoted literals.</summary>
        private static List<string> SplitTopLevel(string sql, string separator)
        {
            List<string> parts = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] == '\'') quoted = !quoted;
                else if (!quoted && string.Compare(sql, i, separator, 0, separator.Length, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    parts.Add(sql.Substring(start, i - start));
                    start = i + separator.Length;
                    i = start - 1;
                }
            }
            parts.Add(sql.Substring(start));
            return parts;
        }
    }
}
