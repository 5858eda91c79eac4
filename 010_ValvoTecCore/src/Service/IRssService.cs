/*
 * Declares an asynchronous contract that loads the feed at a given URL into a list of RssItem
 * objects.
 */
using ValvoTec.Model;

namespace ValvoTec.Core.Service
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IRssService
    {
        Task<List<RssItem>> LoadNewsFeed(string feedUrl);
    }
}
