/*
 * Accepts text only if it is non-empty and made solely of the digits 0-9; the pattern alone would
 * also match empty text.
 */
using System.Text.RegularExpressions;


namespace ValvoTec.View.Helpers
{
    public static class NumericHelper
    {
        public static bool IsTextAllowed(string text) => !string.IsNullOrEmpty(text) && Regex.IsMatch(text);
        static readonly Regex Regex = new Regex("^([0-9])*$");
    }
    
}
