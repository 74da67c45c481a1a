using System.Text;

namespace QuaraNo.Orm
{
    /// <summary>
    /// A condition built step by step; AddWithOr joins the new part with OR. An empty collection
    /// is left out when it is combined with another condition.
    /// </summary>
    public class ConditionCollection : Condition
    {
        private readonly List<(Condition condition, bool or)> _items = new List<(Condition, bool)>();

        public ConditionCollection AddWithOr(ICondition condition)
        {
            var c = From(condition);
            if (c != null)
                _items.Add((c, true));
            return this;
        }

        internal override bool IsEmpty => _items.All(i => i.condition.IsEmpty);

        internal override void Write(SqlContext ctx, StringBuilder sb)
        {
            var items = _items.Where(i => !i.condition.IsEmpty).ToList();
            if (items.Count == 0)
            {
                sb.Append("1=1");
                return;
            }
            sb.Append('(');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    sb.Append(items[i].or ? " OR " : " AND ");
                items[i].condition.Write(ctx, sb);
            }
            sb.Append(')');
        }
    }
}
