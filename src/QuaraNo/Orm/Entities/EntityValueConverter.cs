/*
 * Converts a raw database value to a requested CLR type by checking special cases in a fixed order
 * and falling back to Convert.ChangeType with invariant culture. A Nullable target is unwrapped
 * first, so int? follows the int rules. Pairs that no case handles throw from the parsers or from
 * ChangeType.
 */
using System.Globalization;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// Lenient conversion of stored values to the types the entities and models ask for: numbers
    /// of any width to each other and to enums and bool, TIME/strings to TimeSpan, values to string.
    /// Null and DBNull give default(T).
    /// </summary>
    internal static class EntityValueConverter
    {
        public static T Convert<T>(object value)
        {
            var converted = Convert(value, typeof(T));
            // The boxed result is cast back; a boxed int unboxes to both int and int?.
            return converted is null ? default : (T)converted;
        }

        public static object Convert(object value, Type target)
        {
            if (value is null || value is DBNull)
                return target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;

            var type = Nullable.GetUnderlyingType(target) ?? target;
            // A value that already has the target type is returned as it is.
            if (type.IsInstanceOfType(value))
                return value;

            if (type == typeof(object))
                return value;

            if (type == typeof(string))
            {
                switch (value)
                {
                    // For example, 1 h 30 min becomes "01:30:00".
                    case TimeSpan ts: return ts.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
                    case DateTime dt: return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                    default: return value.ToString();
                }
            }

            if (type.IsEnum)
            {
                if (value is string s)
                {
                    // A numeric string such as "3" maps to the enum value 3; any other string is
                    // parsed as a member name, ignoring case.
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
                        return Enum.ToObject(type, n);
                    return Enum.Parse(type, s, true);
                }
                if (value is Enum)
                    return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }

            if (type == typeof(bool))
            {
                if (value is string s)
                    return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
                // Any non-zero number is true, for example 2.
                return System.Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }

            if (type == typeof(TimeSpan))
            {
                switch (value)
                {
                    case string s: return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                    case DateTime dt: return dt.TimeOfDay;
                    // A number is read as ticks, so 10,000,000 becomes one second.
                    default: return TimeSpan.FromTicks(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
            }

            if (type == typeof(DateTime))
            {
                if (value is string s)
                    return DateTime.Parse(s, CultureInfo.InvariantCulture);
                if (value is DateTimeOffset dto)
                    return dto.LocalDateTime;
            }

            if (type == typeof(Guid))
                return value is byte[] b ? new Guid(b) : Guid.Parse(value.ToString());

            if (value is Enum)
                value = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            else if (value is bool flag && type != typeof(bool))
                value = flag ? 1 : 0;

            // For example, long 5 to int gives 5; a value out of range throws OverflowException.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
