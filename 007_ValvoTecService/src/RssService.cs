/*
 * Turns an RSS feed into a list of RssItem objects, each with a title, a short date, a category, a
 * link, a plain-text summary and a picture. LoadNewsFeed loads the feed once and hands each entry
 * to MapSyndicationToRssItem. That method parses the entry's encoded HTML with a shared
 * HtmlDocument to get the first image and a summary, trimmed by CropWholeWords. It falls back to
 * the entry's own summary, and to a per-category picture kept in an instance cache. The list, the
 * HTML parser and the image cache live on the instance and are reused by every call.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Syndication;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ValvoTec.Service
{
    public class RssService : IRssService
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One parser reused by every LoadHtml call, so each mapping step must finish reading a
        /// document before the next load replaces it.
        /// </summary>
        private HtmlDocument _htmlDocument;
        /// <summary>
        /// Filled on the first successful load and then returned as-is, so later calls ignore their
        /// feedUrl and get these same items.
        /// </summary>
        private List<RssItem> _rssItems;
        private const int MaxSummaryLength = 200;
        private static readonly HashSet<char> DefaultNonWordCharacters = new HashSet<char>()
        {
            ',', '.', ':', ';'
        };

        /// <summary>
        /// Keyed by category image URL, so each fallback picture is downloaded at most once per
        /// service instance; failed downloads are not stored and are retried for the next item.
        /// </summary>
        private Dictionary<string, Image> imageCache;

        public RssService()
        {
            _rssItems = new List<RssItem>();
            _htmlDocument = new HtmlDocument();
            imageCache = new Dictionary<string, Image>();
        }

        public Task<List<RssItem>> LoadNewsFeed(string feedUrl)
        {
            // An empty list means nothing has loaded yet (or the last load failed), so the feed is
            // fetched again.
            if(_rssItems.Count == 0)
            {
                return Task.Factory.StartNew<List<RssItem>>(() =>
                {
                    try
                    {
                        var xmlReader = XmlReader.Create(feedUrl);
                        SyndicationFeed feed = SyndicationFeed.Load(xmlReader);
                        // Items are appended as they are mapped, so an exception partway through
                        // leaves the earlier items in the list.
                        foreach (SyndicationItem feedItem in feed.Items)
                        {
                            var item = MapSyndicationToRssItem(feedItem);
                            if (item != null)
                                _rssItems.Add(item);
                        }
                    }
                    catch (CommunicationException e)
                    {
                        // Errors are only logged; the task still completes and returns whatever
                        // the list holds, possibly empty.
                        _logger.Error("An exception occurred: {0}", e.Message);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("An exception occurred: {0}", ex.Message);
                    }
                    return _rssItems;
                });
            }
            else
            {
                return Task.Factory.StartNew<List<RssItem>>(() =>
                {
                    return _rssItems;
                });
            }


        }

        private RssItem MapSyndicationToRssItem(SyndicationItem syndicationItem)
        {
            var rssItem = new RssItem();

            if (syndicationItem.Title != null)
            {
                rssItem.Title = syndicationItem.Title.Text;
            }
            // Day number plus the current culture's abbreviated month with its first letter
            // capitalised, e.g. the 5th with abbreviation "mar" gives "5 Mar".
            rssItem.PublishedOn = syndicationItem.PublishDate.Date.Day.ToString() + " " + CultureInfo.CurrentCulture.TextInfo.ToTitleCase(syndicationItem.PublishDate.Date.ToString("MMM"));

            // Only the first category is kept; it later picks the fallback image.
            if (syndicationItem.Categories.Count > 0)
                rssItem.Category = syndicationItem.Categories[0].Name;

            if (syndicationItem.Links != null && syndicationItem.Links.Count > 0 && syndicationItem.Links[0] != null)
            {
                rssItem.Link = syndicationItem.Links[0].Uri.ToString();
            }

            // Using html from rss encoded
            string html = "";

            rssItem.Summary = string.Empty;
            foreach (SyndicationElementExtension extension in syndicationItem.ElementExtensions)
            {
                
                try
                {
                    var data = extension.GetObject<XElement>();

                    // Only the content:encoded style extension is used; other extensions are read
                    // and skipped.
                    if (data.Name.LocalName == "encoded")
                    {

                        html = data.Value;
                        
                        _htmlDocument.LoadHtml(html);

                        var nodes = _htmlDocument.DocumentNode.SelectNodes("//img");

                        if(nodes != null)
                        {
                            // The first image whose download succeeds wins; an empty or bad src
                            // throws, which ends this extension's block before the summary is
                            // built.
                            foreach (HtmlNode node in nodes)
                            {
                                if (rssItem.ImageSrc == null)
                                {
                                    var imageUrl = node.GetAttributeValue("src", "");
                                    rssItem.ImageSrc = DownloadImage(imageUrl);
                                }

                               
                            }
                        }
                        StringBuilder paragraphs = new StringBuilder();
                        // XPath "p[2]" to "p[5]" relative to the document node picks the second to
                        // fifth top-level paragraphs, so the first paragraph and any nested ones
                        // are left out.
                        for (int i = 2; i < 6; i++)
                        {
                            var node = _htmlDocument.DocumentNode.SelectSingleNode("p[" + i + "]");
                            
                            if (node != null)
                            {
                                var paragraph = node.InnerText;
                                paragraphs.AppendLine(paragraph);
                            }
                        }


                        // Set only when the whole block runs without error; otherwise Summary
                        // stays empty and the fallback below runs.
                        rssItem.Summary = CropWholeWords(paragraphs.ToString(), MaxSummaryLength);
                    }
                }
                catch (NullReferenceException e) {
                    _logger.Error<NullReferenceException>(e);
                }
                catch(Exception e)
                {
                    _logger.Error<Exception>(e);
                }
            }

            // Get summary from RssItem
            if (string.IsNullOrEmpty(rssItem.Summary))
            {
                try
                {
                    // A missing Summary throws here; the exception is logged and the item keeps an
                    // empty summary.
                    _htmlDocument.LoadHtml(syndicationItem.Summary.Text);
                    StringBuilder paragraphs = new StringBuilder();
                    // Only the first top-level paragraph of the entry's summary is used.
                    var node = _htmlDocument.DocumentNode.SelectSingleNode("p");
                    if (node != null)
                    {
                        var paragraph = node.InnerText;
                        paragraphs.AppendLine(paragraph);
                    }
                    rssItem.Summary = CropWholeWords(paragraphs.ToString(), MaxSummaryLength);
                }
                catch(Exception e)
                {
                    _logger.Error<Exception>(e);
                }
            }
            
            // Get category image
            if(rssItem.ImageSrc == null)
            {
                // Reached only when no image came from the encoded HTML; any category not matched
                // below gets the company picture.
                var url = string.Empty;

                if (rssItem.Category == "Telecom")
                {
                    url = "http://feeds.example/ocx/feedsim/FeedTelecom.jpg";
                }
                else if (rssItem.Category == "Redes")
                {
                    url = "http://feeds.example/ocx/feedsim/FeedRedes.jpg";
                }
                else if (rssItem.Category == "Segurança")
                {
                    url = "http://feeds.example/ocx/feedsim/FeedSeguranca.jpg";
                }
                else
                {
                    url = "http://feeds.example/ocx/feedsim/FeedCompany.jpg";
                }

                if(!string.IsNullOrEmpty(url))
                {
                    if(imageCache.ContainsKey(url))
                    {
                        rssItem.ImageSrc = imageCache[url];
                    }
                    else
                    {
                        try
                        {
                            rssItem.ImageSrc = DownloadImage(url);
                            // Stored only after a successful download, so a thrown download leaves
                            // the cache unchanged.
                            imageCache[url] = rssItem.ImageSrc;
                                
                        }
                        catch(Exception e)
                        {
                            _logger.Error<Exception>(e);
                        }
                    }
                }
                
            }

            return rssItem;
        }

        /// <summary>
        /// Downloads a picture from a copy of the response: an image reads its stream again after
        /// FromStream, when the response is already closed.
        /// </summary>
        private static Image DownloadImage(string url)
        {
            using (WebResponse wr = WebRequest.CreateDefault(new Uri(url)).GetResponse())
            using (Stream stream = wr.GetResponseStream())
            {
                var buffer = new MemoryStream();
                stream.CopyTo(buffer);
                // CopyTo leaves the position at the end; rewinding makes the decoder start at the
                // first byte.
                buffer.Position = 0;
                return Image.FromStream(buffer);
            }
        }

        /// <summary>
        /// Trims a string to at most length characters, cutting back to a word break and appending
        /// "...".
        /// </summary>
        private string CropWholeWords(string value, int length, HashSet<char> nonWordCharacters = null)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (length < 0)
                throw new ArgumentException("Negative values not allowed.", "length");
            if (nonWordCharacters == null)
                nonWordCharacters = DefaultNonWordCharacters;

            // Short enough already: returned without an ellipsis.
            if (length >= value.Length)
                return value;

            int maybeLength = length;
            // Walks backwards from index length, which exists because length < value.Length,
            // decreasing maybeLength until a break is found. For "Hello world again" with length
            // 8, indexes 8, 7 and 6 are letters, index 5 is a space, so the result is "Hello...".
            for (int i = maybeLength; i > 0; i--)
            {
                // A break is whitespace, or one of the non-word characters when it ends the string
                // or a space follows it; the break character itself is cut off.
                if (IsWhitespace(value[i]) || (nonWordCharacters.Contains(value[i]) && (value.Length == i + 1 || value[i + 1] == ' ')))
                    break;
                maybeLength--;
            }

            // No break found down to index 1, so the text is cut hard at length instead of
            // becoming just "...".
            if (maybeLength == 0)
                maybeLength = length;

            return value.Substring(0, maybeLength) + "...";
        }

        /// <summary>
        /// Tabs and other Unicode spaces do not count as word breaks here.
        /// </summary>
        private bool IsWhitespace(char character)
        {
            return character == ' ' || character == '\n' || character == '\r';
        }
    }
}
