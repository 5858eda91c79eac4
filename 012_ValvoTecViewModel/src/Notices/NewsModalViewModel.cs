/*
 * Turns the items of a news feed into tabs of a modal and records in the system settings that the
 * news was shown. LoadFeed fetches the feed through the RSS service and adds a tab for each item
 * not already present. The first tab added becomes the selected one. Closing the modal sets the
 * flag and saves the database context.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Persistence;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;

namespace ValvoTec.ViewModel.Notices
{
    /// <summary>
    /// The news modal: one tab for each item of the news feed, each with its link; once closed, the
    /// settings keep that the news was shown.
    /// </summary>
    public class NewsModalViewModel : ModalViewModelBase, INewsModalViewModel
    {
        private readonly IRssService _rssService;
        private readonly ISystemSettingsService _settingsService;
        private readonly IDbContext _dbContext;
        private CustomTabItem _tab;

        public NewsModalViewModel(IViewManager viewManager, IRssService rssService, ISystemSettingsService settingsService, IDbContext dbContext) : base(viewManager)
        {
            _rssService = rssService;
            _settingsService = settingsService;
            _dbContext = dbContext;
        }

        public BindingList<CustomTabItem> Tabs { get; } = new BindingList<CustomTabItem>();

        public CustomTabItem Tab
        {
            get => _tab;
            set { _tab = value; OnPropertyChanged(); }
        }

        public void AddCustomTabItem(CustomTabItem customTabItem)
        {
            Tabs.Add(customTabItem);
            // Only the first tab added gets selected; later ones leave the selection alone.
            if (Tab == null)
                Tab = customTabItem;
        }

        /// <summary>
        /// Adds a tab for each item of the feed; tells whether there was any.
        /// </summary>
        public async Task<bool> LoadFeed(string feedUrl)
        {
            var items = await _rssService.LoadNewsFeed(feedUrl);
            // Items are matched to tabs by title, so loading the same feed twice adds nothing.
            // Because the filter runs lazily, two items sharing a title also give only one tab.
            foreach (var item in items.Where(i => Tabs.All(t => t.BodyTitle != i.Title)))
            {
                // Copied to a local so each LinkAction closure opens its own item's link.
                var link = item.Link;
                AddCustomTabItem(new CustomTabItem
                {
                    Header = item.PublishedOn,
                    BodyTitle = item.Title,
                    Slogan = item.Category,
                    Description = item.Summary,
                    LinkContent = link,
                    IsLinkVisible = !string.IsNullOrEmpty(link),
                    IsSloganVisible = !string.IsNullOrEmpty(item.Category),
                    LinkAction = () => _viewManager.OpenLink(link),
                    WindowTitle = "NewsTitle"
                });
            }
            // Also true when the tabs came from an earlier load, even if this feed added none.
            return Tabs.Count > 0;
        }

        public override void OnClosed()
        {
            // The flag is set on the current settings object, and SaveChanges writes it to the
            // database.
            _settingsService.GetCurrentSettings().IsNewsShowed = true;
            _dbContext.SaveChanges();
            base.OnClosed();
        }
    }
}
