/*
 * Converts a loosely typed value to a target type step by step. It handles null and DBNull first,
 * then values already of the type, string targets, enums, trimmed string parsing per target type,
 * and a few special source types, before falling back to Convert.ChangeType with the invariant
 * culture. Expected conversion errors are caught and turned into null, which the generic overload
 * maps to default(T).
 */
using System.Globalization;

namespace QuaraNo.Common
{
    /// <summary>
    /// Lenient conversion of loosely typed values (database cells, route values, JSON tokens).
    /// Null or an unconvertible value gives default(T); an enum number that is not a defined member
    /// gives default too, which is null for a nullable enum.
    /// </summary>
    public static class ConvertValue
    {
        public static T To<T>(object value)
        {
            // Any null result becomes default(T). Example: To<int>("abc") fails in ChangeType and
            // gives 0, while To<int?>("abc") gives null.
            return To(value, typeof(T)) is T result ? result : default;
        }

        public static object To(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            // A value already of the target type comes back unchanged, except for enums, which go
            // on so that an undefined value is still rejected below.
            if (type.IsInstanceOfType(value) && !IsEnum(type)) return value;

            // From here on, a nullable target is handled as its underlying type.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string))
                {
                    // Formattable values use the invariant culture, and DateTime uses the
                    // round-trip "o" format, so the text does not depend on the thread culture.
                    return value switch
                    {
                        DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
                        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                        _ => value.ToString()
                    };
                }

                if (target.IsEnum)
                {
                    object enumValue;
                    if (value is string s)
                    {
                        s = s.Trim();
                        if (s.Length == 0) return null;
                        // Numeric text is tried first, so "404" is converted by number; only
                        // non-numeric text goes to a case-insensitive name lookup.
                        if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
                            enumValue = Enum.ToObject(target, n);
                        else if (Enum.TryParse(target, s, true, out var parsed))
                            enumValue = parsed;
                        else
                            return null;
                    }
                    else
                    {
                        enumValue = Enum.ToObject(target, System.Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
                    }
                    // The defined check applies to both paths. Example: 404 for HttpStatusCodes
                    // gives Status404NotFound, while 418 gives null, and so does any value that
                    // matches no single member.
                    return Enum.IsDefined(target, enumValue) ? enumValue : null;
                }

                if (value is string str)
                {
                    str = str.Trim();
                    // Whitespace-only text counts as no value.
                    if (str.Length == 0) return null;

                    if (target == typeof(DateTime))
                    {
                        // ISO round-trip text is tried first with the invariant culture, and only
                        // then the thread's current culture.
                        if (DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dt)) return dt;
                        if (DateTime.TryParse(str, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt)) return dt;
                        return null;
                    }
                    if (target == typeof(TimeSpan))
                    {
                        return TimeSpan.TryParse(str, CultureInfo.InvariantCulture, out var ts) ? ts : null;
                    }
                    if (target == typeof(Guid))
                    {
                        return Guid.TryParse(str, out var g) ? g : null;
                    }
                    if (target == typeof(bool))
                    {
                        if (bool.TryParse(str, out var b)) return b;
                        // Besides "true" and "false", integer text is accepted: "2" gives true,
                        // "0" gives false, and "yes" gives null.
                        if (long.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out var bn)) return bn != 0;
                        return null;
                    }
                    // Always parsed with the invariant culture, so "1.5" becomes 1.5 for a decimal
                    // target whatever the thread culture is.
                    return System.Convert.ChangeType(str, target, CultureInfo.InvariantCulture);
                }

                // A DateTimeOffset becomes the equivalent local DateTime.
                if (target == typeof(DateTime) && value is DateTimeOffset dto) return dto.LocalDateTime;
                // Only a 16-byte array is read as a Guid; any other length falls through to
                // ChangeType.
                if (target == typeof(Guid) && value is byte[] bytes && bytes.Length == 16) return new Guid(bytes);
                if (value.GetType().IsEnum && target != typeof(bool))
                {
                    // An enum value is first turned into its underlying number, so
                    // Status404NotFound converted to long gives 404.
                    value = System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
                }

                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                // Only cast, format, overflow and argument errors become null; any other exception
                // reaches the caller. Example: To<byte>(300) overflows and gives 0.
                return null;
            }
        }

        private static bool IsEnum(Type type)
        {
            return (Nullable.GetUnderlyingType(type) ?? type).IsEnum;
        }
    }
}
