using ValvoTec.Core.Events;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for maps and the placement of channels on them.
    /// </summary>
    public interface IMapService
    {
        /// <summary>
        /// Raised when a map is created, updated or deleted.
        /// </summary>
        event EventHandler<MapChangedEventArgs> MapChanged;

        /// <summary>
        /// Creates and update map.
        /// </summary>
        /// <param name="map"></param>
        void CreateOrUpdate(Map map);

        /// <summary>
        /// Gets the maps.
        /// </summary>
        /// <returns></returns>
        List<Map> GetAll();

        /// <summary>
        /// Verifies if the channel is mapped.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        bool IsChannelMapped(Channel channel);

        /// <summary>
        /// Deletes a map.
        /// </summary>
        /// <param name="map"></param>
        void Delete(Map map);

        /// <summary>
        /// Verifies if the image file of the path is a valid image.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        bool IsImageValid(string path);

        /// <summary>
        /// Creates a channel's placement on a map, or updates it if it already exists.
        /// </summary>
        void CreateOrUpdateMapChannel(MapChannel mapChannel);

        /// <summary>
        /// Removes a channel's placement from a map.
        /// </summary>
        void DeleteMapChannel(MapChannel mapChannel);

        /// <summary>
        /// Looks up a channel's placement without a map, as opposed to the overload that is limited
        /// to one map.
        /// </summary>
        MapChannel GetMapChannel(Channel channel);

        /// <summary>
        /// Looks up a channel's placement on one specific map.
        /// </summary>
        MapChannel GetMapChannel(Map map, Channel channel);
    }
}
