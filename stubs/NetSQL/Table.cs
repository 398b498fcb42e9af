// Stand-in for the NetSQL file-table library, an outside library that no package registry serves.
// It offers only the members this program calls and keeps each table in one plain text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NetSQL
{
    /// <summary>
    /// An open table file (format in TableBase). The rows are held in memory while the table is
    /// open, and every insert or update is written to the file before the call returns. The file
    /// stays open, with the sharing given, until Dispose.
    /// </summary>
    public class Table : TableBase, IDisposable
    {
        private readonly string file;
        private readonly FileStream stream;
        private readonly List<object[]> rows = new List<object[]>();
        /// <summary>
        /// The index in rows of each row id.
        /// </summary>
        private readonly Dictionary<long, int> rowsById = new Dictionary<long, int>();
        private long lastId;

        /// <summary>
        /// Opens a file made by CreateTable and reads its rows. With write access, lines of rows
        /// that were written again since are dropped from the file.
        /// </summary>
        public Table(string file, FileAccess access, FileShare share)
        {
            this.file = file;
            this.stream = new FileStream(file, FileMode.Open, access, share);
            try
            {
                int lines = 0;
                using (StreamReader reader = new StreamReader(this.stream, Encoding.UTF8, false, 4096, true))
                {
                    ReadHeader(reader.ReadLine() ?? string.Empty);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length == 0)
                        {
                            continue;
                        }

                        lines++;
                        object[] values = ReadRow(line);
                        long id = Convert.ToInt64(values[0], CultureInfo.InvariantCulture);
                        int index;
                        if (this.rowsById.TryGetValue(id, out index))
                        {
                            this.rows[index] = values;
                        }
                        else
                        {
                            this.rowsById[id] = this.rows.Count;
                            this.rows.Add(values);
                        }

                        this.lastId = Math.Max(this.lastId, id);
                    }
                }

                if (lines > this.rows.Count && this.stream.CanWrite)
                {
                    StringBuilder text = new StringBuilder(WriteHeader(this.fieldNames, this.fieldTypes));
                    foreach (object[] values in this.rows)
                    {
                        text.Append(WriteRow(values));
                    }

                    this.stream.SetLength(0);
                    Write(text.ToString());
                }
            }
            catch
            {
                this.stream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The path of the table file.
        /// </summary>
        public string File
        {
            get { return this.file; }
        }

        /// <summary>
        /// Adds a row with the given fields; fields not given get their type's default value. The
        /// row gets the next id, which is stored in the first field and returned in id.
        /// </summary>
        public void Insert(string[] fields, object[] values, ref long id)
        {
            object[] row = new object[this.fieldNames.Length];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = this.fieldTypes[i].IsValueType ? Activator.CreateInstance(this.fieldTypes[i]) : string.Empty;
            }

            SetFields(row, fields, values);
            row[0] = ToFieldType(this.lastId + 1, 0);
            Write(WriteRow(row));
            this.lastId++;
            this.rowsById[this.lastId] = this.rows.Count;
            this.rows.Add(row);
            id = this.lastId;
        }

        /// <summary>
        /// Sets the given fields in every row that meets where, a condition text such as
        /// "ticks >= 100 AND ticks <= 200": comparisons of a field with a value, joined by AND,
        /// with an optional leading part up to WHERE. The operators are =, ==, &lt;&gt;, !=, &lt;,
        /// &lt;=, &gt;, &gt;= and "field BETWEEN a AND b".
        /// </summary>
        public void UpdateRecord(string[] fields, object[] values, string where)
        {
            List<Condition> conditions = ParseWhere(where);
            StringBuilder text = new StringBuilder();
            foreach (object[] row in this.rows)
            {
                if (conditions.TrueForAll(c => Meets(row, c)))
                {
                    SetFields(row, fields, values);
                    text.Append(WriteRow(row));
                }
            }

            Write(text.ToString());
        }

        /// <summary>
        /// Sets the given fields in the row with this id; an unknown id throws.
        /// </summary>
        public void UpdateRecord(string[] fields, object[] values, long id)
        {
            int index;
            if (!this.rowsById.TryGetValue(id, out index))
            {
                throw new ArgumentException("The table has no row " + id + ".");
            }

            object[] row = this.rows[index];
            SetFields(row, fields, values);
            Write(WriteRow(row));
        }

        /// <summary>
        /// Copies of the rows that meet the condition, in the order they were inserted.
        /// </summary>
        public List<Row> Query(Condition condition)
        {
            List<Row> found = new List<Row>();
            foreach (object[] row in this.rows)
            {
                if (Meets(row, condition))
                {
                    found.Add(new Row(this.fieldNames, (object[])row.Clone()));
                }
            }

            return found;
        }

        public void Dispose()
        {
            this.stream.Dispose();
        }

        private void SetFields(object[] row, string[] fields, object[] values)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                int index = FieldIndex(fields[i]);
                row[index] = ToFieldType(values[i], index);
            }
        }

        private bool Meets(object[] row, Condition condition)
        {
            int index = FieldIndex(condition.Field);
            int order = ((IComparable)row[index]).CompareTo(ToFieldType(condition.Value, index));
            switch (condition.Operator)
            {
                case ConditionOperator.Equal:
                    return order == 0;
                case ConditionOperator.NotEqual:
                    return order != 0;
                case ConditionOperator.LessThan:
                    return order < 0;
                case ConditionOperator.LessThanOrEquals:
                    return order <= 0;
                case ConditionOperator.GreaterThan:
                    return order > 0;
                case ConditionOperator.GreaterThanOrEquals:
                    return order >= 0;
                default:
                    throw new ArgumentException("Unknown operator " + condition.Operator + ".");
            }
        }

        private static List<Condition> ParseWhere(string where)
        {
            string body = Regex.Replace(where, @"^.*\bwhere\b", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            body = Regex.Replace(body, @"([^\s<>=!]+)\s+between\s+(\S+)\s+and\s+(\S+)", "$1 >= $2 AND $1 <= $3", RegexOptions.IgnoreCase);
            List<Condition> conditions = new List<Condition>();
            foreach (string term in Regex.Split(body, @"\band\b", RegexOptions.IgnoreCase))
            {
                Match m = Regex.Match(term, @"^\s*[\[""]?([^\s<>=!\]""]+)[\]""]?\s*(<=|>=|<>|!=|==|=|<|>)\s*'?([^']*?)'?\s*;?\s*$");
                if (!m.Success)
                {
                    throw new FormatException("Not a condition: " + term);
                }

                conditions.Add(new Condition(m.Groups[1].Value, m.Groups[3].Value, ToOperator(m.Groups[2].Value)));
            }

            return conditions;
        }

        private static ConditionOperator ToOperator(string text)
        {
            switch (text)
            {
                case "<>":
                case "!=":
                    return ConditionOperator.NotEqual;
                case "<":
                    return ConditionOperator.LessThan;
                case "<=":
                    return ConditionOperator.LessThanOrEquals;
                case ">":
                    return ConditionOperator.GreaterThan;
                case ">=":
                    return ConditionOperator.GreaterThanOrEquals;
                default:
                    return ConditionOperator.Equal;
            }
        }

        private void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            this.stream.Seek(0, SeekOrigin.End);
            this.stream.Write(bytes, 0, bytes.Length);
            this.stream.Flush();
        }
    }
}
