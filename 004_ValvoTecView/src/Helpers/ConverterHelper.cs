/*
 * Checks whether a value counts as an integer or a decimal, either as a parsable string or as a
 * boxed numeric type.
 */
namespace ValvoTec.View.Helpers
{
    public static class ConverterHelper
    {
        public static bool IsInteger(object value) => long.TryParse(value as string, out long result) || value is long || value is int || value is short;
        public static bool IsDecimal(object value) => decimal.TryParse(value as string, out decimal result) || value is decimal || value is float || value is double;

    }
    
}
