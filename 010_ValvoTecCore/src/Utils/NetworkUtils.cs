using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace ValvoTec.Core.Utils
{
    /// <summary>
    /// Input masks for address text boxes: each tells if the typed text may go into the box.
    /// </summary>
    public static class NetworkUtils
    {
        /// <summary>
        /// True when the box, with the text typed over its selection, still reads as the start of
        /// an IPv4 address: up to four dot-separated parts of at most three digits, each up to 255.
        /// </summary>
        public static bool ApplyIPv4Mask(TextBox textBox, string text)
        {
            string[] parts = TextAfterInput(textBox, text).Split('.');
            return parts.Length <= 4 && parts.All(p => p.Length <= 3 && p.All(char.IsDigit) && (p.Length == 0 || int.Parse(p) <= 255));
        }

        /// <summary>
        /// True when the box, with the text typed over its selection, still reads as the start of
        /// an IPv6 address: up to eight colon-separated groups of at most four hex digits.
        /// </summary>
        public static bool ApplyIPv6Mask(TextBox textBox, string text)
        {
            string[] groups = TextAfterInput(textBox, text).Split(':');
            return groups.Length <= 8 && groups.All(g => g.Length <= 4 && g.All(c => int.TryParse(c.ToString(), NumberStyles.HexNumber, null, out _)));
        }

        private static string TextAfterInput(TextBox textBox, string text)
        {
            return textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, text);
        }
    }
}
