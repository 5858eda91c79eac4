/*
 * Formats a named block of text for display.
 */
using System.Text;

namespace ValvoTec.Core.Utils
{
    public class StringBuilderUtils
    {
        /// <summary>
        /// Every line ends in Environment.NewLine; for example, PackInfo("Disk", "ok") gives "==
        /// Disk ==", a blank line, "ok" and another blank line.
        /// </summary>
        public static string PackInfo(string name, string info)
        {
            var sb = new StringBuilder();

            sb.AppendLine("== " + name + " ==");
            sb.AppendLine();
            sb.AppendLine(info);
            sb.AppendLine();

            return sb.ToString();
        }
    }
}
