/*
 * Memoizes the result of a delegate and rebuilds it after ForceUpdate, after a timeout, or when
 * the latest modification time of any table behind the dependency fields differs from the one
 * recorded at build time. GetObject does all its work under one lock. It collects the distinct
 * tables, reads their stamps through a fresh EntityHelper and compares them with the stored ones.
 * Only on a mismatch does it run the delegate and record the value, the build time and the stamps
 * together.
 */
using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// Keeps the output of a method. It is built again on the first GetObject after ForceUpdate,
    /// after TimeoutSeconds (0: no timeout), or when EntityHelper.ValidateLastModified of a
    /// dependency's table reports another time than when it was built. Thread-safe: one caller
    /// builds while the others wait.
    /// </summary>
    public class CacheMethodOutput<T>
    {
        private readonly object _lock = new object();
        private bool _built;
        private T _value;
        private DateTime _builtAt;
        /// <summary>
        /// Per-table MAX last-modified values read when the value was built; null when there were
        /// no dependency tables.
        /// </summary>
        private Dictionary<EntityTableInfo, DateTime?> _stamps;

        public int TimeoutSeconds { get; set; }

        public List<iEntityField> Dependencies { get; set; } = new List<iEntityField>();

        public Func<T> MethodCall { get; set; }

        public T GetObject()
        {
            return GetObject(MethodCall);
        }

        public T GetObject(Func<T> methodCall)
        {
            if (methodCall == null)
                throw new ArgumentNullException(nameof(methodCall), "CacheMethodOutput has no MethodCall");
            lock (_lock)
            {
                // Stamps are read on every call, cache hits included, so each GetObject with
                // dependencies costs one MAX query per table.
                var tables = Tables();
                Dictionary<EntityTableInfo, DateTime?> stamps = null;
                if (tables.Count > 0)
                    stamps = ReadStamps(tables);

                // Example: built with table stamp 10:00 and now read as 10:05, SameStamps fails
                // and the delegate runs again.
                if (_built && !Expired() && SameStamps(stamps))
                    return _value;

                // If the delegate throws, no field is touched, so an earlier value stays and the
                // next call tries again.
                var value = methodCall();
                _value = value;
                _builtAt = DateTime.UtcNow;
                _stamps = stamps;
                _built = true;
                return value;
            }
        }

        public void ForceUpdate()
        {
            lock (_lock)
            {
                _built = false;
                _value = default;
            }
        }

        private bool Expired()
        {
            // With TimeoutSeconds 60 and a build at 12:00:00, a call at 12:01:01 (61 s) rebuilds;
            // one at exactly 60 s does not.
            return TimeoutSeconds > 0 && DateTime.UtcNow - _builtAt > TimeSpan.FromSeconds(TimeoutSeconds);
        }

        private List<EntityTableInfo> Tables()
        {
            // Null entries and fields without a parent table are skipped; Distinct means two
            // fields of one table cost a single query.
            return (Dependencies ?? new List<iEntityField>()).Where(d => d?.Field?.Parent != null).Select(d => d.Field.Parent).Distinct().ToList();
        }

        private static Dictionary<EntityTableInfo, DateTime?> ReadStamps(List<EntityTableInfo> tables)
        {
            using var helper = EntityHelper.Create();
            return tables.ToDictionary(t => t, t => helper.ValidateLastModified(t));
        }

        private bool SameStamps(Dictionary<EntityTableInfo, DateTime?> stamps)
        {
            // Both null means no dependency tables now and at build time, which counts as equal;
            // only one null means the dependency set changed.
            if (stamps == null || _stamps == null)
                return stamps == null && _stamps == null;
            // A table whose stamp is null (no last-modified column or no rows) matches only
            // another null.
            return stamps.Count == _stamps.Count && stamps.All(s => _stamps.TryGetValue(s.Key, out var old) && old == s.Value);
        }
    }
}
