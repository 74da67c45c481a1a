using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Culture
{
    /// <summary>
    /// The cultures of the CMS: the default, the supported ones (AvailableCultures) and the
    /// culture of the running request.
    /// </summary>
    public class CultureHelper
    {
        public CultureHelper()
        {
            SupportedCultures = Enum.GetValues<AvailableCultures>().Select(ToCultureInfo).ToList();
            DefaultCulture = ToCultureInfo(AvailableCultures.Nl_nl);
        }

        public CultureInfo DefaultCulture { get; set; }

        public IList<CultureInfo> SupportedCultures { get; }

        /// <summary>
        /// The culture of the running request (or thread).
        /// </summary>
        public CultureInfo Current => CultureInfo.CurrentCulture;

        public string TimeZoneName => TimeZoneInfo.Local.Id;

        /// <summary>
        /// The current culture as AvailableCultures; the default culture's when it is none of them.
        /// </summary>
        public AvailableCultures LanguageCode()
        {
            return FromCultureInfo(CultureInfo.CurrentCulture)
                ?? FromCultureInfo(DefaultCulture)
                ?? AvailableCultures.Nl_nl;
        }

        /// <summary>
        /// Nl_nl is nl-NL.
        /// </summary>
        public static CultureInfo ToCultureInfo(AvailableCultures culture)
        {
            return CultureInfo.GetCultureInfo(culture.ToString().Replace('_', '-'));
        }

        public static AvailableCultures? FromCultureInfo(CultureInfo culture)
        {
            if (culture == null)
            {
                return null;
            }

            foreach (var value in Enum.GetValues<AvailableCultures>())
            {
                if (string.Equals(ToCultureInfo(value).Name, culture.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }

            return null;
        }
    }
}
