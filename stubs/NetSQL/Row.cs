// Stand-in for the NetSQL file-table library, an outside library that no package registry serves.
// It offers only the members this program calls and keeps each table in one plain text file.
using System;

namespace NetSQL
{
    /// <summary>
    /// A copy of one table row, as Table.Query returns it; its fields are read by name.
    /// </summary>
    public class Row
    {
        private readonly string[] fieldNames;
        private readonly object[] values;

        internal Row(string[] fieldNames, object[] values)
        {
            this.fieldNames = fieldNames;
            this.values = values;
        }

        /// <summary>
        /// The field with this name; an unknown name throws.
        /// </summary>
        public FieldInstance this[string name]
        {
            get
            {
                int index = Array.IndexOf(this.fieldNames, name);
                if (index < 0)
                {
                    throw new ArgumentException("The row has no field " + name + ".");
                }

                return new FieldInstance(this.values[index]);
            }
        }
    }

    /// <summary>
    /// One field of a row, holding its value in the field's type.
    /// </summary>
    public class FieldInstance
    {
        private readonly object value;

        internal FieldInstance(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return this.value; }
        }
    }
}
