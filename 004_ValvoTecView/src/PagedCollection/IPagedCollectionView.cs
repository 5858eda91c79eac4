/*
 * Contract for a paged collection view. It exposes page size, page index, item counts and
 * page-changing and page-changed events, plus navigation methods that each return a bool.
 */
using System;

namespace ValvoTec.View.PagedCollection
{
    public interface IPagedCollectionView
    {
        event EventHandler<EventArgs> PageChanged;

        event EventHandler<PageChangingEventArgs> PageChanging;

        bool CanChangePage { get; }

        bool IsPageChanging { get; }

        int ItemCount { get; }

        int PageIndex { get; }

        int PageSize { get; set; }

        int TotalItemCount { get; }

        bool MoveToFirstPage();

        bool MoveToLastPage();

        bool MoveToNextPage();

        bool MoveToPreviousPage();

        bool MoveToPage(int pageIndex);
    }
}
