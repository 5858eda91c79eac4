/*
 * Checks that the alphanumeric ordering compares runs of digits by their numeric value, so "cam10"
 * sorts after "cam2" and not before it.
 */
using System.Linq;
using ValvoTec.Core.Utils;
using Xunit;

namespace ValvoTec.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void OrderByAlphaNumeric_SortsDigitRunsAsNumbers()
        {
            var names = new[] { "cam10", "cam2", "cam1" };

            Assert.Equal(new[] { "cam1", "cam2", "cam10" }, names.OrderByAlphaNumeric(n => n).ToArray());
        }
    }
}
