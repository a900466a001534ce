// Stand-in for SQL Server: the database behind the TDS listener is a SQLite file. The T-SQL that
// the program sends and SQLite lacks is rewritten here before it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public enum ColumnKind { Int, Float, DateTime, Text }

    public class ResultSet
    {
        public string[] Names;
        public ColumnKind[] Kinds;
        public List<object[]> Rows = new List<object[]>();
    }

    public class Database
    {
        private readonly SqliteConnection _connection;

        /// <summary>
        /// Opens the file, and creates it from schema.sql beside this assembly when it is missing.
        /// </summary>
        public Database(string file)
        {
            bool create = !File.Exists(file);
            _connection = new SqliteConnection("Data Source=" + file);
            _connection.Open();
            if (create)
            {
                string schema = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Database).Assembly.CodeBase).LocalPath), "schema.sql");
                using (SqliteCommand command = new SqliteCommand(File.ReadAllText(schema), _connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs one T-SQL text with its named parameters; returns its result sets and the rows it
        /// returned or changed.
        /// </summary>
        public List<ResultSet> Execute(string sql, IDictionary<string, object> parameters, out int count)
        {
            List<ResultSet> results = new List<ResultSet>();
            count = 0;
            lock (_connection)
            {
                using (SqliteCommand command = new SqliteCommand(Translate(sql), _connection))
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        command.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value));
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                            {
                                ResultSet result = Read(reader);
                                count += result.Rows.Count;
                                results.Add(result);
                            }
                        } while (reader.NextResult());
                        if (results.Count == 0)
                        {
                            count = reader.RecordsAffected;
                        }
                    }
                }
            }
            return results;
        }

        private static ResultSet Read(SqliteDataReader reader)
        {
            int n = reader.FieldCount;
            ResultSet result = new ResultSet { Names = new string[n], Kinds = new ColumnKind[n] };
            string[] types = new string[n];
            for (int i = 0; i < n; i++)
            {
                result.Names[i] = reader.GetName(i);
                types[i] = (reader.GetDataTypeName(i) ?? string.Empty).ToUpperInvariant();
            }
            while (reader.Read())
            {
                object[] row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    // A datetime is kept as the text it was written in and parsed below.
                    row[i] = reader.IsDBNull(i) ? null : types[i].Contains("DATE") ? reader.GetString(i) : reader.GetValue(i);
                }
                result.Rows.Add(row);
            }
            for (int i = 0; i < n; i++)
            {
                result.Kinds[i] = KindOf(types[i], result.Rows, i);
                foreach (object[] row in result.Rows)
                {
                    row[i] = Convert(result.Kinds[i], row[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// The declared type decides; a computed column goes by its values.
        /// </summary>
        private static ColumnKind KindOf(string type, List<object[]> rows, int i)
        {
            if (type.Contains("INT")) return ColumnKind.Int;
            if (type.Contains("DATE")) return ColumnKind.DateTime;
            if (type.Contains("DEC") || type.Contains("NUM") || type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB")) return ColumnKind.Float;
            if (type.Length > 0) return ColumnKind.Text;
            ColumnKind kind = ColumnKind.Text;
            foreach (object[] row in rows)
            {
                if (row[i] is string) return ColumnKind.Text;
                if (row[i] is double) kind = ColumnKind.Float;
                else if (row[i] is long && kind != ColumnKind.Float) kind = ColumnKind.Int;
            }
            return kind;
        }

        private static object Convert(ColumnKind kind, object value)
        {
            if (value == null) return null;
            CultureInfo culture = CultureInfo.GetCultureInfo("en-US");
            switch (kind)
            {
                case ColumnKind.Int: return System.Convert.ToInt32(value, culture);
                case ColumnKind.Float: return System.Convert.ToDouble(value, culture);
                case ColumnKind.DateTime: return DateTime.Parse((string)value, culture);
                default: return System.Convert.ToString(value, culture);
            }
        }

        /// <summary>
        /// GETDATE(), ISNULL(a, b), SELECT TOP(n) ... and table-qualified SET targets of
        /// UPDATE T SET T.col = ... FROM ... in SQLite's terms.
        /// </summary>
        public static string Translate(string sql)
        {
            RegexOptions ic = RegexOptions.IgnoreCase;
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%S', 'now', 'localtime')", ic);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", ic);
            Match top;
            while ((top = Regex.Match(sql, @"\bTOP\s*\(\s*(\d+)\s*\)", ic)).Success)
            {
                int end = EndOfQuery(sql, top.Index + top.Length);
                sql = sql.Insert(end, " LIMIT " + top.Groups[1].Value).Remove(top.Index, top.Length);
            }
            Match update = Regex.Match(sql, @"^\s*UPDATE\s+(\w+)\s+SET\b", ic);
            if (update.Success)
            {
                sql = Regex.Replace(sql, @"(\bSET|,)(\s*)" + update.Groups[1].Value + @"\.(\w+)(?=\s*=)", "$1$2$3", ic);
            }
            return sql;
        }

        /// <summary>
        /// Where the query that starts at start ends: at the parenthesis that closes it, or at the
        /// end of the text.
        /// </summary>
        private static int EndOfQuery(string sql, int start)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = start; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') quoted = !quoted;
                else if (quoted) continue;
                else if (c == '(') depth++;
                else if (c == ')' && depth-- == 0) return i;
            }
            return sql.TrimEnd(' ', '\r', '\n', '\t', ';').Length;
        }
    }
}
