using System;
using System.Collections.Generic;

namespace OzQuake
{
    /// <summary>
    /// Maps ISO 639-2 three-letter language codes to the two-letter codes Java uses.
    /// </summary>
    public class ISOLanguageHelper
    {
        static Dictionary<string, Java.Util.Locale> localeMap;
        static ISOLanguageHelper()
        {
            InitLanguageCodeMapping();
        }
        static void InitLanguageCodeMapping()
        {
            var buildInLanguages = Java.Util.Locale.GetISOLanguages();
            localeMap = new Dictionary<string, Java.Util.Locale>(buildInLanguages.Length);
            foreach (var language in buildInLanguages)
            {
                var locale = new Java.Util.Locale(language, "");
                // Keys are lower-cased and the first locale added for a code wins.
                if (!localeMap.ContainsKey(locale.ISO3Language.ToLower()))
                    localeMap.Add(locale.ISO3Language.ToLower(), locale);
            }
        }
        /// <summary>
        /// The lookup is exact against lower-cased keys, and any code not found falls back to "en".
        /// </summary>
        static string ISO3CountryCodeToISO2CountryCode(string iso3CountryCode)
        {
            if (localeMap.ContainsKey(iso3CountryCode))
            {
                var c = localeMap[iso3CountryCode];
                return c.Language;   // c.Country:      US, c.ISO3Country:   USA
            }
            return "en";
        }
        public static string GetCurrentLanguage()
        {
            var local = Java.Util.Locale.Default.ISO3Language;
            return ISO3CountryCodeToISO2CountryCode(local);
        }
    }
}
