/*
 * Checks a string against an email pattern, with null, empty or slow input counted as not an
 * email.
 */
using System;
using System.Text.RegularExpressions;

namespace ValvoTec.ViewModel.Utils
{
    public static class ValidationUtils
    {
        public static bool IsEmail(string email)
        {
            try
            {
                if (!string.IsNullOrEmpty(email))
                {
                    // IgnoreCase lets the lowercase classes match capitals as well. The 500 ms
                    // match timeout ends in the catch below, which returns false.
                    Regex regex = new Regex(
                      @"^((([a-z]|(\+|-|_)|\d)+(\.|!|#|$|%|&|'|\/|=|\?|\^|\{|\||\}|~|\*|\+|-|_|`))*([a-z]|(\+|-|_)|\d)+@(([a-z]|\d|-|_)+\.)+[a-z]{2,})$",
                      RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(500));

                    return regex.IsMatch(email);
                }
                return false;
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }
    }
}
