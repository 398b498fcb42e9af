// Stand-in for the NetSQL file-table library, an outside library that no package registry serves.
// It offers only the members this program calls and keeps each table in one plain text file.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace NetSQL
{
    /// <summary>
    /// The table file format. The first line lists the fields as name:type separated by tabs, for
    /// example "id:System.Int64	flag:System.Byte". Each further line is one row: its values in field
    /// order, separated by tabs, written with the invariant culture (floating-point values round-trip).
    /// The first field holds the row id. A row that is changed is written again as a new line with
    /// the same id, and the later line counts; opening a table for writing drops the replaced lines.
    /// </summary>
    public abstract class TableBase
    {
        protected string[] fieldNames;
        protected Type[] fieldTypes;

        /// <summary>
        /// Writes a new, empty table file with the given fields; the first field holds the row id.
        /// An existing file is not replaced: the call throws instead. sizeHint is the original
        /// library's size setting, which text lines do not need.
        /// </summary>
        public static void CreateTable(string[] fieldNames, Type[] fieldTypes, int sizeHint, string file)
        {
            if (fieldNames.Length == 0 || fieldNames.Length != fieldTypes.Length)
            {
                throw new ArgumentException("Each field needs a name and a type, and the first field holds the row id.");
            }

            using (FileStream stream = new FileStream(file, FileMode.CreateNew, FileAccess.Write))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(WriteHeader(fieldNames, fieldTypes));
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Writes the header line, ending with a line break.
        /// </summary>
        protected static string WriteHeader(string[] fieldNames, Type[] fieldTypes)
        {
            string[] header = new string[fieldNames.Length];
            for (int i = 0; i < header.Length; i++)
            {
                header[i] = fieldNames[i] + ":" + fieldTypes[i].FullName;
            }

            return string.Join("\t", header) + Environment.NewLine;
        }

        /// <summary>
        /// Reads the field list from a header line.
        /// </summary>
        protected void ReadHeader(string line)
        {
            string[] parts = line.Split('\t');
            this.fieldNames = new string[parts.Length];
            this.fieldTypes = new Type[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int colon = parts[i].LastIndexOf(':');
                if (colon <= 0)
                {
                    throw new InvalidDataException("Not a table header: " + line);
                }

                this.fieldNames[i] = parts[i].Substring(0, colon);
                this.fieldTypes[i] = Type.GetType(parts[i].Substring(colon + 1), true);
            }
        }

        /// <summary>
        /// Reads one row line into its typed values.
        /// </summary>
        protected object[] ReadRow(string line)
        {
            string[] parts = line.Split('\t');
            if (parts.Length != this.fieldNames.Length)
            {
                throw new InvalidDataException("A row needs " + this.fieldNames.Length + " values: " + line);
            }

            object[] values = new object[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = Convert.ChangeType(parts[i], this.fieldTypes[i], CultureInfo.InvariantCulture);
            }

            return values;
        }

        /// <summary>
        /// Writes one row as a line, ending with a line break.
        /// </summary>
        protected static string WriteRow(object[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] is float || values[i] is double)
                {
                    parts[i] = ((IFormattable)values[i]).ToString("R", CultureInfo.InvariantCulture);
                }
                else
                {
                    parts[i] = Convert.ToString(values[i], CultureInfo.InvariantCulture);
                }
            }

            return string.Join("\t", parts) + Environment.NewLine;
        }

        /// <summary>
        /// The index of a field by its name; an unknown name throws.
        /// </summary>
        protected int FieldIndex(string name)
        {
            int index = Array.IndexOf(this.fieldNames, name);
            if (index < 0)
            {
                throw new ArgumentException("The table has no field " + name + ".");
            }

            return index;
        }

        /// <summary>
        /// Converts a value to the type of the field at index, as the file stores it.
        /// </summary>
        protected object ToFieldType(object value, int index)
        {
            return Convert.ChangeType(value, this.fieldTypes[index], CultureInfo.InvariantCulture);
        }
    }
}
