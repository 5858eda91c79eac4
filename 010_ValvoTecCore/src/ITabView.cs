/*
 * Properties a tab view exposes: icon, title, data context and position index.
 */
using System;

namespace ValvoTec.Core
{
    public interface ITabView
    {
        string Icon { get; set; }
        string Title { get; set; }
        object DataContext { get; set; }
        int Index { get; set; }
    }
}
