/*
 * Sorts items in natural order by left-padding every run of digits in the selected string to the
 * length of the longest digit run anywhere in the source.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections;

namespace ValvoTec.Core.Utils
{
    public static class SortingUtils
    {
        public static IEnumerable<T> OrderByAlphaNumeric<T>(this IEnumerable<T> source, Func<T, string> selector)
        {
            // For Ch 2 and Ch 10 the longest run is 2, giving keys Ch 02 and Ch 10, so Ch 2 sorts
            // first. An empty source gives 0 through the null Max. The source is enumerated twice.
            Int32 max = source
                .SelectMany(i => Regex.Matches(selector(i), @"\d+").Cast<Match>().Select(m => (int?)m.Value.Length)).Max() ?? 0;

            return source.OrderBy(i => Regex.Replace(selector(i), @"\d+", m => m.Value.PadLeft(max, '0')));
        }
    }
}
