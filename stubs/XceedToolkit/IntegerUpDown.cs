// Stands in for the Xceed WPF toolkit's IntegerUpDown: a whole number typed or stepped by one.
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : UpDownBase<int?>
    {
        /// <summary>
        /// Always steps by one; the toolkit steps by its Increment property instead.
        /// </summary>
        protected override void OnIncrement() => Value = (Value ?? 0) + 1;

        protected override void OnDecrement() => Value = (Value ?? 0) - 1;

        protected override bool TryParseText(string text, out int? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            bool parsed = int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int number);
            value = number;
            return parsed;
        }

        protected override string FormatValue(int? value) => value?.ToString(CultureInfo.CurrentCulture) ?? "";
    }
}
