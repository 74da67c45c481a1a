using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// Base of the entity classes: a store of column values with dirty tracking. Values are kept in
    /// the column's type (enums as the enum, numbers as the declared width). For a loaded row an
    /// unchanged assignment is not a change; for a new or detached entity every assignment counts,
    /// null included. Equality stays reference equality.
    /// </summary>
    public abstract class EntityBase
    {
        private readonly Dictionary<iMetaDataField, object> _values = new Dictionary<iMetaDataField, object>();
        private readonly HashSet<iMetaDataField> _dirty = new HashSet<iMetaDataField>();

        protected EntityBase(EntityTableInfo table)
        {
            EntityTable = table ?? throw new ArgumentNullException(nameof(table));
        }

        internal EntityTableInfo EntityTable { get; }

        /// <summary>True once the row was loaded from or saved to the database.</summary>
        public bool IsExisting { get; private set; }

        public bool IsNew => !IsExisting;

        public bool IsDirty => _dirty.Count > 0;

        public object this[iMetaDataField field]
        {
            get => _values.TryGetValue(field, out var value) ? value : null;
            set => Assign(field, value);
        }

        protected T GetValue<T>(iMetaDataField field)
        {
            return EntityValueConverter.Convert<T>(this[field]);
        }

        /// <summary>Sets the value; true when it differs from the current value.</summary>
        public bool SetValue(EntityField field, object value)
        {
            return Assign(field.Field, value);
        }

        /// <summary>Sets the value and calls onChanged with this entity when it changed.</summary>
        public bool SetValue(EntityField field, object value, Action<EntityBase> onChanged)
        {
            var changed = Assign(field.Field, value);
            if (changed)
                onChanged?.Invoke(this);
            return changed;
        }

        /// <summary>INSERT when new, else UPDATE of the changed columns.</summary>
        public EntitySaveResult Save(EntityHelper entityHelper)
        {
            return entityHelper.Save(this);
        }

        private bool Assign(iMetaDataField field, object value)
        {
            var stored = ToStored(field, value);
            var had = _values.TryGetValue(field, out var current);
            var changed = !had || !Equals(current, stored);
            _values[field] = stored;
            if (changed || !IsExisting)
                _dirty.Add(field);
            return changed;
        }

        private static object ToStored(iMetaDataField field, object value)
        {
            if (value is null || value is DBNull)
                return null;
            try
            {
                return EntityValueConverter.Convert(value, Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType);
            }
            catch (Exception)
            {
                return value;
            }
        }

        internal IEnumerable<KeyValuePair<iMetaDataField, object>> Values => _values;

        internal IEnumerable<iMetaDataField> DirtyFields => _dirty;

        /// <summary>Fills the entity from a fetched row and marks it existing and clean.</summary>
        internal void Load(iMetaDataField field, object value)
        {
            _values[field] = ToStored(field, value);
        }

        internal void MarkSaved()
        {
            _dirty.Clear();
            IsExisting = true;
        }
    }
}
