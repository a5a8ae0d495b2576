// Stand-in for Java.Util.Locale: a language and country, answered from .NET's cultures.
using System;
using System.Globalization;
using System.Linq;

namespace Java.Util
{
    public partial class Locale : Java.Lang.Object
    {
        readonly CultureInfo culture;

        public Locale(string language, string country)
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
            try
            {
                culture = CultureInfo.GetCultureInfo(Country.Length > 0 ? Language + "-" + Country : Language);
            }
            catch (CultureNotFoundException)
            {
                culture = CultureInfo.InvariantCulture;
            }
        }

        /// <summary>The device's locale: the current .NET culture (English when it is the invariant one).</summary>
        public static Locale Default
        {
            get
            {
                var c = CultureInfo.CurrentCulture;
                if (string.IsNullOrEmpty(c.Name))
                    return new Locale("en", "US");
                var parts = c.Name.Split('-');
                return new Locale(c.TwoLetterISOLanguageName, parts.Length > 1 ? parts[parts.Length - 1] : "");
            }
        }

        public string Language { get; }
        public string Country { get; }
        /// <summary>
        /// When .NET knows no culture for the language, this returns the lowercased language code
        /// as given, whereas java.util.Locale.getISO3Language throws MissingResourceException.
        /// </summary>
        public string ISO3Language => culture.Name.Length == 0 ? Language : culture.ThreeLetterISOLanguageName;

        public static string[] GetISOLanguages()
        {
            return CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .Select(c => c.TwoLetterISOLanguageName).Where(l => l.Length == 2).Distinct().OrderBy(l => l).ToArray();
        }

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}
