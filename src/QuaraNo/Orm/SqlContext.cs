/*
 * Accumulates positional parameters for one statement and renders identifiers and operators in
 * MySQL syntax. Parameter names are numbered from the list count, so one context must serve
 * exactly one command.
 */
using MySqlConnector;

namespace QuaraNo.Orm
{
    /// <summary>
    /// Collects the parameters of one SQL statement and writes column names.
    /// </summary>
    internal sealed class SqlContext
    {
        private int _derivedTables;

        public List<MySqlParameter> Parameters { get; } = new List<MySqlParameter>();

        public string AddParameter(object value)
        {
            // Names follow insertion order; the third call returns "@p2".
            var name = "@p" + Parameters.Count;
            Parameters.Add(new MySqlParameter(name, ToDbValue(value)));
            return name;
        }

        /// <summary>
        /// Counts per context: d1, d2, and so on.
        /// </summary>
        public string NextDerivedAlias() => "d" + (++_derivedTables);

        public string Column(iMetaDataField field)
        {
            var column = Quote(field.Parent.Name) + "." + Quote(field.Name);
            // Only Max wraps the column; any other aggregation value falls through to the plain
            // column.
            if (field.Aggregation.HasValue)
            {
                switch (field.Aggregation.Value)
                {
                    case FieldAggregation.Max: return "MAX(" + column + ")";
                }
            }
            return column;
        }

        /// <summary>
        /// Backticks inside a name are doubled so they cannot end the identifier: a`b becomes
        /// `a``b`.
        /// </summary>
        public static string Quote(string name) => "`" + name.Replace("`", "``") + "`";

        public static string OperatorSql(CompareOperator op)
        {
            switch (op)
            {
                case CompareOperator.Equal: return "=";
                case CompareOperator.NotEqual: return "<>";
                case CompareOperator.Less: return "<";
                case CompareOperator.LessOrEqual: return "<=";
                case CompareOperator.Greater: return ">";
                case CompareOperator.GreaterOrEqual: return ">=";
                case CompareOperator.Like: return "LIKE";
                // Any operator without a mapping throws.
                default: throw new ArgumentOutOfRangeException(nameof(op));
            }
        }

        /// <summary>Enums are stored as their number; everything else goes as it is.</summary>
        public static object ToDbValue(object value)
        {
            if (value is null)
                return DBNull.Value;
            // An enum is passed as its number, converted to long.
            if (value is Enum e)
                return System.Convert.ToInt64(e);
            return value;
        }
    }
}
