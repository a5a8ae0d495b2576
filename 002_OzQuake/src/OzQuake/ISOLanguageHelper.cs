/*
 * Converts the device's default Java locale to a two-letter language code. A static constructor
 * fills a map from each built-in language's lower-cased three-letter code to its Locale.
 * GetCurrentLanguage looks up the default locale's three-letter code in that map and falls back to
 * "en" when there is no match.
 */
using System;
using System.Collections.Generic;

namespace OzQuake
{
    public class ISOLanguageHelper
    {
        static Dictionary<string, Java.Util.Locale> localeMap;
        static ISOLanguageHelper()
        {
            InitLanguageCodeMapping();
        }
        static void InitLanguageCodeMapping()
        {
            var builtInLanguages = Java.Util.Locale.GetISOLanguages();
            localeMap = new Dictionary<string, Java.Util.Locale>(builtInLanguages.Length);
            foreach (var language in builtInLanguages)
            {
                var locale = new Java.Util.Locale(language, "");
                // When two languages share a three-letter code, the first one listed keeps the
                // entry.
                if (!localeMap.ContainsKey(locale.ISO3Language.ToLower()))
                    localeMap.Add(locale.ISO3Language.ToLower(), locale);
            }
        }
        static string ISO3LanguageCodeToISO2LanguageCode(string iso3LanguageCode)
        {
            // The lookup is exact and case-sensitive against the lower-cased keys.
            if (localeMap.ContainsKey(iso3LanguageCode))
            {
                var locale = localeMap[iso3LanguageCode];
                return locale.Language;   // locale.Country:      US, locale.ISO3Country:   USA
            }
            return "en";
        }
        public static string GetCurrentLanguage()
        {
            var iso3Language = Java.Util.Locale.Default.ISO3Language;
            return ISO3LanguageCodeToISO2LanguageCode(iso3Language);
        }
    }
}
