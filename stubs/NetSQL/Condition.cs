// Stand-in for the NetSQL file-table library, an outside library that no package registry serves.
// It offers only the members this program calls and keeps each table in one plain text file.
namespace NetSQL
{
    /// <summary>
    /// How a field is compared with a condition's value. Table's condition texts use all of them.
    /// </summary>
    public enum ConditionOperator
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEquals,
        GreaterThan,
        GreaterThanOrEquals
    }

    /// <summary>
    /// A comparison of one field with a value, which is converted to the field's type when a row is
    /// tested. Example: new Condition("ticks", 100L, ConditionOperator.GreaterThanOrEquals).
    /// </summary>
    public class Condition
    {
        private readonly string field;
        private readonly object value;
        private readonly ConditionOperator op;

        public Condition(string field, object value, ConditionOperator op)
        {
            this.field = field;
            this.value = value;
            this.op = op;
        }

        internal string Field
        {
            get { return this.field; }
        }

        internal object Value
        {
            get { return this.value; }
        }

        internal ConditionOperator Operator
        {
            get { return this.op; }
        }
    }
}
