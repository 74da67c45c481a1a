using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// All rows of T's table, loaded on first use and again after ForceUpdate or when the MAX of
    /// the table's last-modified column changes. Registered as an open generic singleton:
    /// services.AddSingleton(typeof(EntityCollectionCache&lt;&gt;)).
    /// </summary>
    public class EntityCollectionCache<T> where T : EntityBase, new()
    {
        private readonly object _lock = new object();
        private List<T> _collection;
        private DateTime? _stamp;

        public List<T> Collection
        {
            get
            {
                lock (_lock)
                {
                    var table = EntityHelper.TableOf<T>();
                    // Without a last-modified column only ForceUpdate reloads.
                    if (_collection != null && table.LastModified == null)
                        return _collection;
                    using var helper = EntityHelper.Create();
                    var stamp = helper.ValidateLastModified(table);
                    if (_collection == null || stamp != _stamp)
                    {
                        _collection = helper.FetchCollection<T>(new Query(table));
                        _stamp = stamp;
                    }
                    return _collection;
                }
            }
        }

        public void ForceUpdate()
        {
            lock (_lock)
            {
                _collection = null;
            }
        }
    }
}
