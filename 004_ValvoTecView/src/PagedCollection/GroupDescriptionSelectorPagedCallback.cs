/*
 * Callback that takes a collection view group and its nesting level and returns a
 * GroupDescription.
 */
using System.ComponentModel;
using System.Windows.Data;

namespace ValvoTec.View.PagedCollection
{
    public delegate GroupDescription GroupDescriptionSelectorPagedCallback(CollectionViewGroup group, int level);
}
