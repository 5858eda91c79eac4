using System.ComponentModel;

namespace ValvoTec.View.PagedCollection
{
    /// <summary>
    /// Raised by IPagedCollectionView before it moves to NewPageIndex; setting Cancel keeps the current page.
    /// </summary>
    public sealed class PageChangingEventArgs : CancelEventArgs
    {
        public PageChangingEventArgs(int newPageIndex)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; }
    }
}
