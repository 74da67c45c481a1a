using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// A column of an XxxFields class. Its operators build conditions: == and != with a value
    /// (null or DBNull.Value: IS [NOT] NULL, a list: [NOT] IN), with another field (column =
    /// column), &lt; &lt;= &gt; &gt;= and % for LIKE. Equality of the field objects themselves stays
    /// reference equality.
    /// </summary>
#pragma warning disable CS0660, CS0661
    public class EntityField : iEntityField
#pragma warning restore CS0660, CS0661
    {
        private readonly Dictionary<FieldAggregation, iEntityField> _aggregations = new Dictionary<FieldAggregation, iEntityField>();

        internal EntityField(EntityMetaDataField field)
        {
            MetaData = field;
        }

        internal EntityMetaDataField MetaData { get; }

        public iMetaDataField Field => MetaData;

        /// <summary>The declared length of the column (0 when none).</summary>
        public int Length => MetaData.Length;

        /// <summary>The same column under an aggregate function, e.g. MAX(date_modified).</summary>
        public iEntityField Aggregation(FieldAggregation aggregation)
        {
            lock (_aggregations)
            {
                if (!_aggregations.TryGetValue(aggregation, out var field))
                {
                    field = new EntityAggregatedField(new EntityMetaDataField(MetaData, aggregation));
                    _aggregations.Add(aggregation, field);
                }
                return field;
            }
        }

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => MetaData.ToString();

        public static Condition operator ==(EntityField field, object value) => Compare(field, CompareOperator.Equal, value);

        public static Condition operator !=(EntityField field, object value) => Compare(field, CompareOperator.NotEqual, value);

        /// <summary>Also chosen for a null literal, which means IS NULL.</summary>
        public static Condition operator ==(EntityField field, EntityField other) => other is null
            ? new FieldValueCondition(field.Field, CompareOperator.Equal, null)
            : new FieldFieldCondition(field.Field, CompareOperator.Equal, other.Field);

        public static Condition operator !=(EntityField field, EntityField other) => other is null
            ? new FieldValueCondition(field.Field, CompareOperator.NotEqual, null)
            : new FieldFieldCondition(field.Field, CompareOperator.NotEqual, other.Field);

        public static Condition operator <(EntityField field, object value) => Compare(field, CompareOperator.Less, value);

        public static Condition operator >(EntityField field, object value) => Compare(field, CompareOperator.Greater, value);

        public static Condition operator <=(EntityField field, object value) => Compare(field, CompareOperator.LessOrEqual, value);

        public static Condition operator >=(EntityField field, object value) => Compare(field, CompareOperator.GreaterOrEqual, value);

        /// <summary>A value that is itself a field (e.g. typed iEntityField) compares column with column.</summary>
        private static Condition Compare(EntityField field, CompareOperator op, object value) => value is iEntityField other
            ? new FieldFieldCondition(field.Field, op, other.Field)
            : new FieldValueCondition(field.Field, op, value);

        /// <summary>LIKE with the pattern as given ("%word%"); the columns' collation ignores case.</summary>
        public static Condition operator %(EntityField field, string pattern) => new FieldValueCondition(field.Field, CompareOperator.Like, pattern);
    }

    /// <summary>An aggregate (MAX) of a field, as returned by EntityField.Aggregation.</summary>
    internal sealed class EntityAggregatedField : iEntityField
    {
        public EntityAggregatedField(EntityMetaDataField field)
        {
            Field = field;
        }

        public iMetaDataField Field { get; }

        public override string ToString() => Field.ToString();
    }
}
