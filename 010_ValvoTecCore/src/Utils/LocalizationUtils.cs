/*
 * Maps a culture name to one of three language tags by its prefix, with pt-BR as the default.
 */
using System;

namespace ValvoTec.Core.Utils
{
    public static class LocalizationUtils
    {
        /// <summary>
        /// Prefix checks are case-sensitive and already cover the exact-name checks. So es-AR gives
        /// es-UY, en-GB gives en-US, and fr-FR or PT-BR falls to pt-BR. A null name throws.
        /// </summary>
        public static string GetLanguageTagFromCultureName(string cultureName)
        {
            if (cultureName.Equals("pt-BR") || cultureName.StartsWith("pt"))
            {
                return "pt-BR";
            }
            else if (cultureName.Equals("en-US") || cultureName.StartsWith("en"))
            {
                return "en-US";
            }
            else if (cultureName.Equals("es-UY") || cultureName.StartsWith("es"))
            {
                return "es-UY";
            }
            else
            {
                //Default language
                return "pt-BR";
            }
        }
    }
}
