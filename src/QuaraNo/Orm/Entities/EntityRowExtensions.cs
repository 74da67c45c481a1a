using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    public static class EntityRowExtensions
    {
        /// <summary>The row's value of the field converted to T; default(T) when it is missing or null.</summary>
        public static T ByField<T>(this Dictionary<iMetaDataField, object> row, iEntityField field)
        {
            if (row == null || field == null || !row.TryGetValue(field.Field, out var value))
                return default;
            return EntityValueConverter.Convert<T>(value);
        }
    }
}
