using System.Globalization;
using QuaraNo.Common;

namespace QuaraNo.Cms
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The type itself, or T for Nullable&lt;T&gt;.
        /// </summary>
        public static Type NormalizeFieldType(this Type type)
        {
            if (type == null) return null;
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>
        /// The members of an enum type (or nullable enum) as options: Id is the numeric value,
        /// Label the member name. Aliases sharing a value appear once, under the first name.
        /// </summary>
        public static List<KeyValueModel<int>> GetEnumKeyValueList(this Type enumType)
        {
            return enumType.AsKeyValueModel<int>();
        }

        /// <summary>
        /// The members of an enum type as options with Id converted to TKey.
        /// </summary>
        public static List<KeyValueModel<TKey>> AsKeyValueModel<TKey>(this Type enumType)
        {
            var type = enumType.NormalizeFieldType();
            if (type == null || !type.IsEnum) throw new ArgumentException($"{enumType} is not an enum type", nameof(enumType));

            var keyType = typeof(TKey).NormalizeFieldType();
            var seen = new HashSet<object>();
            var result = new List<KeyValueModel<TKey>>();

            // Declaration order, so the first name of an aliased value wins.
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).OrderBy(f => f.MetadataToken))
            {
                var value = field.GetValue(null);
                var number = System.Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture);
                if (!seen.Add(number)) continue;

                var id = (TKey)System.Convert.ChangeType(number, keyType, CultureInfo.InvariantCulture);
                result.Add(new KeyValueModel<TKey>(id, field.Name));
            }

            return result;
        }
    }
}
