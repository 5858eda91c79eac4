using ValvoTec.Core.Events;
using ValvoTec.Model;
using ValvoTec.Model.Layouts;
using System;
using System.Collections.Generic;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for screen layouts, playlists and compositions. CreateOrUpdate and Delete are
    /// overloaded per entity type.
    /// </summary>
    public interface ILayoutService
    {
        /// <summary>
        /// Raised when a layout entity is created, updated or deleted.
        /// </summary>
        event EventHandler<LayoutChangedEventArgs> LayoutChanged;

        /// <summary>
        /// Creates or update a Layout.
        /// </summary>
        /// <param name="layout"></param>
        void CreateOrUpdate(Layout layout);

        /// <summary>
        /// Creates or update a LayoutPlaylist.
        /// </summary>
        /// <param name="layoutPlaylist"></param>
        void CreateOrUpdate(LayoutPlaylist layoutPlaylist);

        /// <summary>
        /// Creates or update a LayoutComposition.
        /// </summary>
        /// <param name="layoutComposition"></param>
        void CreateOrUpdate(LayoutComposition layoutComposition);

        /// <summary>
        /// Delete a layout.
        /// </summary>
        /// <param name="layout"></param>
        void Delete(Layout layout);

        /// <summary>
        /// Delete a layout playlist.
        /// </summary>
        /// <param name="layoutPlaylist"></param>
        void Delete(LayoutPlaylist layoutPlaylist);

        /// <summary>
        /// Delete a layout composition.
        /// </summary>
        /// <param name="layoutComposition"></param>
        void Delete(LayoutComposition layoutComposition);

        /// <summary>
        /// Delete a layout channel index.
        /// </summary>
        /// <param name="layoutChannelIndex"></param>
        void Delete(LayoutChannelIndex layoutChannelIndex);

        /// <summary>
        /// Gets all the layout visualizations.
        /// </summary>
        /// <returns></returns>
        List<Layout> GetAllLayouts();

        /// <summary>
        /// Gets all the visualizations.
        /// </summary>
        /// <returns></returns>
        List<LayoutComposition> GetAllVisualizations();

        /// <summary>
        /// Gets all the layout playlists.
        /// </summary>
        /// <returns></returns>
        List<LayoutPlaylist> GetAllLayoutPlaylists();

        /// <summary>
        /// Get layout by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Layout GetLayoutById(long id);

        /// <summary>
        /// Get a layout composition by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        LayoutComposition GetLayoutCompositionByName(string name);

        /// <summary>
        /// Get a layout channel index by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        LayoutChannelIndex GetLayoutChannelIndexById(long id);

        /// <summary>
        /// Reloads the given model so that its in-memory state matches stored data.
        /// </summary>
        void Reload(IPersistenceModel model);
    }
}
