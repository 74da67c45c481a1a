/*
 * Models SQL conditions as a tree that writes itself into a StringBuilder through a SqlContext.
 * The context turns fields into column text and every value into a parameter. & and | join two
 * conditions into a CombinedCondition, and parts that are null or empty drop out of the written
 * SQL. WriteOrTrue is the entry point for a whole WHERE or ON condition and writes 1=1 when
 * nothing is left.
 */
using System.Collections;
using System.Text;

namespace QuaraNo.Orm
{
    /// <summary>
    /// Base of all conditions; writes itself as SQL with its values as parameters.
    /// </summary>
    public abstract class Condition : ICondition
    {
        /// <summary>An empty condition (an empty ConditionCollection) is left out of AND/OR.</summary>
        internal virtual bool IsEmpty => false;

        internal abstract void Write(SqlContext ctx, StringBuilder sb);

        /// <summary>
        /// Either operand may be null or empty; the combination writes only the other side.
        /// </summary>
        public static Condition operator &(Condition left, Condition right) => new CombinedCondition(left, right, false);

        public static Condition operator |(Condition left, Condition right) => new CombinedCondition(left, right, true);

        internal static Condition From(ICondition condition)
        {
            if (condition is null)
                return null;
            if (condition is Condition c)
                return c;
            // Only conditions derived from Condition can be written; any other ICondition
            // implementation is rejected.
            throw new ArgumentException($"Unsupported condition type {condition.GetType().FullName}");
        }

        /// <summary>Writes the condition, or 1=1 when it is empty.</summary>
        internal static void WriteOrTrue(ICondition condition, SqlContext ctx, StringBuilder sb)
        {
            var c = From(condition);
            // Writing 1=1 keeps a WHERE or ON clause valid when no condition was given.
            if (c is null || c.IsEmpty)
                sb.Append("1=1");
            else
                c.Write(ctx, sb);
        }
    }

    internal sealed class CombinedCondition : Condition
    {
        private readonly Condition _left;
        private readonly Condition _right;
        private readonly bool _or;

        public CombinedCondition(Condition left, Condition right, bool or)
        {
            _left = left;
            _right = right;
            _or = or;
        }

        /// <summary>
        /// Empty only when both sides are missing or empty, and then the parent leaves this whole
        /// node out.
        /// </summary>
        internal override bool IsEmpty => (_left is null || _left.IsEmpty) && (_right is null || _right.IsEmpty);

        internal override void Write(SqlContext ctx, StringBuilder sb)
        {
            var leftEmpty = _left is null || _left.IsEmpty;
            var rightEmpty = _right is null || _right.IsEmpty;
            // Write expects at least one non-empty side; WriteOrTrue and an enclosing
            // CombinedCondition check IsEmpty first.
            if (leftEmpty) { _right.Write(ctx, sb); return; }
            if (rightEmpty) { _left.Write(ctx, sb); return; }
            // Each pair is wrapped in parentheses so the tree keeps its grouping: (a | b) & c
            // writes ((a OR b) AND c).
            sb.Append('(');
            _left.Write(ctx, sb);
            sb.Append(_or ? " OR " : " AND ");
            _right.Write(ctx, sb);
            sb.Append(')');
        }
    }

    internal enum CompareOperator
    {
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
        Like,
    }

    /// <summary>field op value; null/DBNull become IS [NOT] NULL, a list becomes [NOT] IN.</summary>
    internal sealed class FieldValueCondition : Condition
    {
        private readonly iMetaDataField _field;
        private readonly CompareOperator _op;
        private readonly object _value;

        public FieldValueCondition(iMetaDataField field, CompareOperator op, object value)
        {
            _field = field;
            _op = op;
            _value = value;
        }

        internal override void Write(SqlContext ctx, StringBuilder sb)
        {
            var column = ctx.Column(_field);
            if (_value is null || _value is DBNull)
            {
                switch (_op)
                {
                    case CompareOperator.Equal: sb.Append(column).Append(" IS NULL"); return;
                    case CompareOperator.NotEqual: sb.Append(column).Append(" IS NOT NULL"); return;
                    // Any other comparison with NULL is unknown in SQL: no row matches.
                    default: sb.Append("1=0"); return;
                }
            }

            // Strings and byte arrays are enumerable but are compared as a single value.
            if (_value is IEnumerable list && _value is not string && _value is not byte[])
            {
                var items = list.Cast<object>().ToList();
                // A list with any operator other than == or != throws only when the SQL is
                // written, not when the condition is built.
                if (_op != CompareOperator.Equal && _op != CompareOperator.NotEqual)
                    throw new ArgumentException($"A list can only be compared with == or != ({_field})");
                if (items.Count == 0)
                {
                    // An empty list matches nothing with == and everything with !=.
                    sb.Append(_op == CompareOperator.Equal ? "1=0" : "1=1");
                    return;
                }
                sb.Append(column).Append(_op == CompareOperator.Equal ? " IN (" : " NOT IN (");
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0)
                        sb.Append(", ");
                    // Each item becomes its own parameter.
                    sb.Append(ctx.AddParameter(items[i]));
                }
                sb.Append(')');
                return;
            }

            // Values are always passed as parameters and never written into the SQL text.
            sb.Append(column).Append(' ').Append(SqlContext.OperatorSql(_op)).Append(' ').Append(ctx.AddParameter(_value));
        }
    }

    /// <summary>field op field, used for join ON clauses.</summary>
    internal sealed class FieldFieldCondition : Condition
    {
        private readonly iMetaDataField _left;
        private readonly CompareOperator _op;
        private readonly iMetaDataField _right;

        public FieldFieldCondition(iMetaDataField left, CompareOperator op, iMetaDataField right)
        {
            _left = left;
            _op = op;
            _right = right;
        }

        internal override void Write(SqlContext ctx, StringBuilder sb)
        {
            // Both sides are written as columns, so no parameters are added.
            sb.Append(ctx.Column(_left)).Append(' ').Append(SqlContext.OperatorSql(_op)).Append(' ').Append(ctx.Column(_right));
        }
    }
}
