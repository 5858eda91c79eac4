using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Utils
{
    /// <summary>
    /// Extension methods for commonly used types.
    /// </summary>
    public static class HelperExtensions
    {
        /// <summary>
        /// Determines if a <see cref="NET_TIME"/> object stores a valid date.
        /// </summary>
        /// <param name="netTime">Instance of <see cref="NET_TIME"/>.</param>
        /// <returns><c>true</c> if <paramref name="netTime"/> is valid, otherwise <c>false</c>.</returns>
        public static bool IsValidDate(this NET_TIME netTime)
        {
            // Only all three parts zero counts as invalid; a time with just the year zero, or just
            // the month zero, still returns true.
            if (netTime.dwYear == 0 && netTime.dwMonth == 0 && netTime.dwDay == 0)
            {
                return false;
            }

            return true;
        }
    }
}
