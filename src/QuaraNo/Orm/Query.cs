using System.Text;
using QuaraNo.Cms;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Orm
{
    /// <summary>
    /// A SELECT built step by step; every method returns the query itself. Conditions added
    /// separately are ANDed. Joins (a relation, an explicit Join, a table with an ON condition or
    /// a derived table) are resolved in the order they were added.
    /// </summary>
    public class Query
    {
        private sealed class JoinPart
        {
            public JoinType JoinType;
            public iMetaDataField Left;
            public iMetaDataField Right;
            public EntityTableInfo Table;
            public Condition On;
            public Query Derived;
        }

        private readonly List<JoinPart> _joins = new List<JoinPart>();
        private readonly List<Condition> _conditions = new List<Condition>();
        private readonly List<iEntityField> _fields = new List<iEntityField>();
        private readonly List<(iMetaDataField field, OrderByDirection direction)> _orders = new List<(iMetaDataField, OrderByDirection)>();
        private readonly List<iMetaDataField> _groups = new List<iMetaDataField>();
        private iPagerModel _pager;

        public Query()
        {
        }

        public Query(EntityTableInfo table)
        {
            Table = table;
        }

        /// <summary>All rows of the field's table, ordered by the field.</summary>
        public Query(iEntityField orderBy)
        {
            Table = orderBy.Field.Parent;
            AddOrder(orderBy);
        }

        internal EntityTableInfo Table { get; private set; }

        internal IReadOnlyList<iEntityField> Fields => _fields;

        internal bool HasFields => _fields.Count > 0;

        internal iPagerModel Pager => _pager;

        public Query SetTable(EntityTableInfo table)
        {
            Table = table;
            return this;
        }

        public Query AddJoin(EntityRelation relation)
        {
            return AddJoin(relation, relation.JoinType);
        }

        public Query AddJoin(EntityRelation relation, JoinType joinType)
        {
            _joins.Add(new JoinPart { JoinType = joinType, Left = relation.Left.Field, Right = relation.Right.Field });
            return this;
        }

        public Query AddJoin(EntityTableInfo table, JoinType joinType, ICondition on)
        {
            _joins.Add(new JoinPart { JoinType = joinType, Table = table, On = Condition.From(on) });
            return this;
        }

        public Query AddJoin(Join join)
        {
            _joins.Add(new JoinPart { JoinType = join.JoinType, Left = join.Left.Field, Right = join.Right.Field });
            return this;
        }

        /// <summary>
        /// Joins the rows of another query as a derived table, ON left (a column of this query) =
        /// right (a column the sub query selects; it is added to its fields when missing).
        /// </summary>
        public Query AddJoin(Query query, iMetaDataField left, iMetaDataField right, JoinType joinType)
        {
            _joins.Add(new JoinPart { JoinType = joinType, Left = left, Right = right, Derived = query });
            return this;
        }

        public Query AddCondition(ICondition condition)
        {
            var c = Condition.From(condition);
            if (c != null)
                _conditions.Add(c);
            return this;
        }

        public Query AddOrder(iEntityField field)
        {
            return AddOrder(field, OrderByDirection.Ascending);
        }

        public Query AddOrder(iEntityField field, OrderByDirection direction)
        {
            _orders.Add((field.Field, direction));
            return this;
        }

        public Query AddGroup(iEntityField field)
        {
            if (!_groups.Contains(field.Field))
                _groups.Add(field.Field);
            return this;
        }

        /// <summary>Adds a selected field; a field already selected is not added twice.</summary>
        public Query AddField(iEntityField field)
        {
            if (!_fields.Any(f => f.Field == field.Field))
                _fields.Add(field);
            return this;
        }

        public Query AddField(IEnumerable<iEntityField> fields)
        {
            foreach (var field in fields)
                AddField(field);
            return this;
        }

        /// <summary>Selects the projector's fields and groups by its keys (root and nested).</summary>
        public Query AddGroupingAndFields<T>(EntityProjector<T> projector) where T : class, new()
        {
            AddField(projector.Fields());
            foreach (var key in projector.KeyFields())
                AddGroup(key);
            return this;
        }

        /// <summary>LIMIT/OFFSET of the pager on the SQL rows; a null pager means all rows.</summary>
        public Query UsePager(iPagerModel pager)
        {
            _pager = pager;
            return this;
        }

        internal List<iMetaDataField> SelectedFields() => _fields.Select(f => f.Field).ToList();

        /// <summary>
        /// Writes the SELECT. The columns are given by the caller (in the order they are read
        /// back); with derived true they are aliased f0, f1, ... for the outer ON clause.
        /// </summary>
        internal string ToSql(SqlContext ctx, IList<iMetaDataField> select, EntityTableInfo defaultTable, bool derived = false)
        {
            var sb = new StringBuilder("SELECT ");
            for (int i = 0; i < select.Count; i++)
            {
                if (i > 0)
                    sb.Append(", ");
                sb.Append(ctx.Column(select[i]));
                if (derived)
                    sb.Append(" AS f").Append(i);
            }
            WriteFrom(ctx, sb, defaultTable);
            WriteWhere(ctx, sb, null);
            if (_groups.Count > 0)
                sb.Append(" GROUP BY ").Append(string.Join(", ", _groups.Select(ctx.Column)));
            if (_orders.Count > 0)
                sb.Append(" ORDER BY ").Append(string.Join(", ", _orders.Select(o => ctx.Column(o.field) + (o.direction == OrderByDirection.Descending ? " DESC" : " ASC"))));
            if (PagerLimit.TryGet(_pager, out var offset, out var count))
                sb.Append(" LIMIT ").Append(count).Append(" OFFSET ").Append(offset);
            return sb.ToString();
        }

        /// <summary>The FROM clause with all joins; returns the tables the query holds.</summary>
        internal List<EntityTableInfo> WriteFrom(SqlContext ctx, StringBuilder sb, EntityTableInfo defaultTable)
        {
            var table = Table ?? defaultTable ?? _fields.Select(f => f.Field.Parent).FirstOrDefault()
                ?? throw new InvalidOperationException("The query has no table");
            var present = new List<EntityTableInfo> { table };
            sb.Append(" FROM ").Append(SqlContext.Quote(table.Name));
            foreach (var join in _joins)
            {
                var joinSql = join.JoinType == JoinType.Inner ? " INNER JOIN " : " LEFT JOIN ";
                if (join.Derived != null)
                {
                    var subSelect = join.Derived.SelectedFields();
                    if (!subSelect.Contains(join.Right))
                        subSelect.Add(join.Right);
                    var alias = ctx.NextDerivedAlias();
                    sb.Append(joinSql).Append('(').Append(join.Derived.ToSql(ctx, subSelect, null, true)).Append(") AS ").Append(alias)
                        .Append(" ON ").Append(ctx.Column(join.Left)).Append(" = ").Append(alias).Append(".f").Append(subSelect.IndexOf(join.Right));
                }
                else if (join.Table != null)
                {
                    sb.Append(joinSql).Append(SqlContext.Quote(join.Table.Name)).Append(" ON ");
                    Condition.WriteOrTrue(join.On, ctx, sb);
                    if (!present.Contains(join.Table))
                        present.Add(join.Table);
                }
                else
                {
                    // Join the side the query does not hold yet.
                    EntityTableInfo joined;
                    if (!present.Contains(join.Right.Parent))
                        joined = join.Right.Parent;
                    else if (!present.Contains(join.Left.Parent))
                        joined = join.Left.Parent;
                    else
                        throw new InvalidOperationException($"Both tables of the join {join.Left} = {join.Right} are in the query already");
                    sb.Append(joinSql).Append(SqlContext.Quote(joined.Name)).Append(" ON ")
                        .Append(ctx.Column(join.Left)).Append(" = ").Append(ctx.Column(join.Right));
                    present.Add(joined);
                }
            }
            return present;
        }

        /// <summary>WHERE of all conditions ANDed, plus an optional extra one.</summary>
        internal void WriteWhere(SqlContext ctx, StringBuilder sb, Condition extra)
        {
            var conditions = _conditions.Where(c => !c.IsEmpty).ToList();
            if (extra != null && !extra.IsEmpty)
                conditions.Add(extra);
            if (conditions.Count == 0)
                return;
            sb.Append(" WHERE ");
            for (int i = 0; i < conditions.Count; i++)
            {
                if (i > 0)
                    sb.Append(" AND ");
                conditions[i].Write(ctx, sb);
            }
        }
    }
}
