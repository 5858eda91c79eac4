using System.Drawing;

namespace ValvoTec.Model
{
    /// <summary>
    /// A news item read from the RSS feed.
    /// </summary>
    public class RssItem
    {
        public string Title { get; set; }

        /// <summary>
        /// Day and short month name, e.g. "5 Mar".
        /// </summary>
        public string PublishedOn { get; set; }

        public string Category { get; set; }

        public string Link { get; set; }

        public string Summary { get; set; }

        public Image ImageSrc { get; set; }
    }
}
