using QuaraNo.Orm.Entities;

namespace QuaraNo.Orm
{
    /// <summary>The ORDER BY of a fetch of all rows, e.g. FetchCollection&lt;T&gt;(new OrderByCollection(f, dir)).</summary>
    public class OrderByCollection
    {
        public OrderByCollection(iEntityField field, OrderByDirection direction)
        {
            Items.Add((field, direction));
        }

        internal List<(iEntityField field, OrderByDirection direction)> Items { get; } = new List<(iEntityField, OrderByDirection)>();
    }
}
