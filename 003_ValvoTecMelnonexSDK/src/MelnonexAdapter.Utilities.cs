/*
 * Helpers for the adapter that convert between the device's JSON (Json.NET tokens) and the model
 * types used by the rest of the adapter, plus small bit, time and bitrate-list utilities. Several
 * methods come in reading and writing pairs that must keep the same wire format:
 * JTokenToRemoteSchedule and RemoteScheduleToJArray, JTokenToPtzLinkList and PtzLinkListToJArray,
 * and GetCompressionFromToken and ConstructAudioVideoJObject. None of the methods shown keep state
 * between calls, so they can be called in any order. Each one works only on its arguments and the
 * DeviceSettingsMapper lookups, and returns new JSON or model objects.
 */
using Newtonsoft.Json.Linq;
using MoreLinq;
using ValvoTec.Core;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Adaptador para el SDK de Melnonex
    /// </summary> 
    public partial class MelnonexAdapter : ICameraSDK
    {

        #region Serializing JObjects

        /// <summary>
        /// Genera una matriz de listas de tiempos programados a partir del Json
        /// </summary> 
        /// <param name="channelList">Json de toda la informacion Remota</param>
        private List<List<Schedule>> JTokenToRemoteSchedule(JToken channelList)
        {
            // Each element of channelList is one channel, and its TimeSchedule array is read by
            // position, so index 0 becomes DayOfWeek.Sunday, index 1 Monday, and so on.
            return channelList
                .Select(c =>
                {
                    return c["TimeSchedule"]
                    .Select((t, index) =>
                    new Schedule
                    {
                        DayOfWeek = (DayOfWeek)index,
                        TimePeriods = new List<TimePeriod>
                        {
                            new TimePeriod
                            {
                                // Each day entry t holds strings in the form "type start-end". The
                                // text before the space is the PeriodType number, and the text
                                // after it is split on '-' into two times added to today's date.
                                // For example, "1 08:00:00-18:00:00" gives PeriodType 1, a start
                                // of today at 08:00 and an end of today at 18:00. Only t[0] and
                                // t[1] are read, so each day always gets exactly two periods.
                                StartTime = DateTime.Today.Add(TimeSpan.Parse(t[0].Value<string>().Split(' ')[1].Split('-')[0] ,CultureInfo.CurrentCulture)),
                                EndTime = DateTime.Today.Add(TimeSpan.Parse(t[0].Value<string>().Split(' ')[1].Split('-')[1] ,CultureInfo.CurrentCulture)),
                                PeriodType = (PeriodType)int.Parse(t[0].Value<string>().Split(' ')[0])
                            },
                            new TimePeriod
                            {
                                StartTime = DateTime.Today.Add(TimeSpan.Parse(t[1].Value<string>().Split(' ')[1].Split('-')[0] ,CultureInfo.CurrentCulture)),
                                EndTime = DateTime.Today.Add(TimeSpan.Parse(t[1].Value<string>().Split(' ')[1].Split('-')[1] , CultureInfo.CurrentCulture)),
                                PeriodType = (PeriodType)int.Parse(t[1].Value<string>().Split(' ')[0])
                            }
                        }
                    })
                    .ToList();
                })
                .ToList();
        }

        /// <summary>
        /// Genera un arreglo de objetos que contiene la lista de tiempos a programar junto con su nombre
        /// </summary> 
        /// <param name="scheduleList">Lista de tiempos programados por canal</param>
        private JArray RemoteScheduleToJArray(List<List<Schedule>> scheduleList)
        {
            // Writes the reverse of JTokenToRemoteSchedule. Days are ordered by DayOfWeek so that
            // Sunday is written first, matching the reader's index-to-day rule. Every period
            // becomes "type HH:mm:ss-HH:mm:ss" in 24-hour time, and each channel becomes an object
            // with a single TimeSchedule property.
            return JArray.FromObject(scheduleList
                .Select(l => new JObject { { "TimeSchedule", JArray.FromObject(l.OrderBy(s => s.DayOfWeek)
                    .Select(s => JArray.FromObject(s.TimePeriods
                        .Select(p => ((int)p.PeriodType) + " " + p.StartTime.ToString("HH:mm:ss") + "-" + p.EndTime.ToString("HH:mm:ss")).ToArray()))
                        .ToArray()) } })
                        .ToArray());
        }

        /// <summary>
        /// Convierte la relacion de los PTZs + Links de un canal en un objeto JObject
        /// </summary> 
        /// <param name="ptzItemList">Lista de objetos del Json</param>
        /// <param name="device">Dispositivo con los valores por defecto a revisar</param>
        private List<PtzItem> JTokenToPtzLinkList(JToken ptzItemList, Device device)
        {
            // When ptzItemList is null the list stays empty, so the result holds only the
            // PtzType.None filler entries for the device's channels.
            List<PtzItem> finalPtzList = new List<PtzItem>();

            if (ptzItemList != null)
            {
                finalPtzList = ptzItemList
                    .Select((p, index) =>
                    {
                        // Each item is an array whose first element is a PtzType name, parsed with
                        // Enum.Parse, and whose second element is the value. If the item has more
                        // than two elements, its last element is the channel. Otherwise the item's
                        // position in the list is used as the channel.
                        string ptzItem = p[0].Value<string>();
                        return new PtzItem
                        {
                            Value = p[1].Value<int>(),
                            Action = (PtzType)Enum.Parse(typeof(PtzType), ptzItem),
                            ChannelNumber = p.Count() <= 2 ? index : p[p.Count() - 1].Value<int>()
                        };
                    })
                    .ToList();
            }

            // Adds a PtzType.None entry for every device channel number that no parsed item refers
            // to, so each channel of the device has an entry.
            device.Channels.Select(c => c.Number).ExceptBy(finalPtzList.Select(p => p.ChannelNumber), i => i)
                .ForEach(m => finalPtzList.Add(new PtzItem { Action = PtzType.None, ChannelNumber = m }));

            // Sorting by channel gives callers a channel-ordered list regardless of the JSON order
            // or the appended filler entries.
            finalPtzList.Sort((p, np) => p.ChannelNumber.CompareTo(np.ChannelNumber));

            return finalPtzList;
        }

        /// <summary>
        /// Convierte la relacion de los PTZs + Links de cada canal en un JArray para ser enviado al SDK
        /// </summary> 
        /// <param name="ptzItemList">Lista de PTZs + Links por canal</param>
        /// <param name="hasNoneValues">Define si la lista tiene un valor Link = None</param>
        private JArray PtzLinkListToJArray(List<PtzItem> ptzItemList, bool hasNoneValues = false)
        {
            // None entries are written as three elements, [action, value, channel]. Other entries
            // are written as five elements, [action, value, 0, 0, channel]. Both forms put the
            // channel last and have more than two elements, so JTokenToPtzLinkList reads the
            // channel back from the last element. None entries are dropped unless hasNoneValues is
            // true.
            return ptzItemList == null ?
                new JArray() :
                JArray.FromObject(ptzItemList
                    .OrderBy(p => p.ChannelNumber)
                    .Where(p => hasNoneValues || p.Action != PtzType.None)
                    .Select(p => p.Action == PtzType.None ?
                        new JArray { { p.Action.ToString() }, { p.Value }, { p.ChannelNumber } } :
                        new JArray { { p.Action.ToString() }, { p.Value }, { 0 }, { 0 }, { p.ChannelNumber } }
                    )
                    .ToArray());
        }

        #endregion

        #region BitArray type helper functions

        /// <summary>
        /// Packs the bits into an 8-byte buffer and reads it as a long. Bits past the array's
        /// length stay zero, and IntToBitArray is the reverse operation.
        /// </summary>
        private long BitArrayToInt(BitArray array)
        {
            var fin = new byte[8];

            // BitArray.CopyTo fills bytes from the lowest bit upward, so the array can hold at
            // most 64 bits.
            array.CopyTo(fin, 0);

            return BitConverter.ToInt64(fin, 0);
        }

        /// <summary>
        /// Always produces 64 bits in BitConverter's byte order, which BitArrayToInt reads back the
        /// same way.
        /// </summary>
        private BitArray IntToBitArray(long value)
        {
            return new BitArray(BitConverter.GetBytes(value));
        }

        #endregion

        #region Date/Time Helpers

        /// <summary>
        /// Genera un string con el formato correcto de hora en palabras (14:00:00)
        /// </summary> 
        /// <param name="date">Fecha para extraer la hora de</param>
        private string HourString(DateTime date)
        {
            // HH is the 24-hour hour, so 2 PM gives "14:00:00" rather than "02:00:00".
            return date.ToString("HH:mm:ss");
        }

        #endregion

        #region Sync Helper Methods

        /// <summary>
        /// Copia los parámetros faltantes del json original al nuevo json construido combinando ambos
        /// </summary> 
        /// <param name="origin">Json original que contiene los parámetros</param>
        /// <param name="destiny">Json nuevo con nuevos parámetros</param>
        private JObject AddMissingParams(JToken origin, JToken destiny)
        {
            // If destiny is not a JObject, this list stays empty and the result is an empty
            // JObject.
            var destinyProperties = new List<JProperty>();
            // origin may be an object itself, or an array whose first element is the object to
            // copy from.
            JObject origins = origin as JObject ?? (origin as JArray)?[0] as JObject;

            if (destiny is JObject)
            {
                destinyProperties = ((JObject)destiny).Properties().ToList();

                if (origins != null)
                {
                    origins.Properties().ToList()
                    .ForEach(originProperty =>
                    {
                        // Properties already in destiny take precedence. Only origin properties
                        // whose name is absent are appended, after destiny's own properties.
                        if (!destinyProperties.Exists(destinyProperty => destinyProperty.Name == originProperty.Name))
                        {
                            destinyProperties.Add(originProperty);
                        }
                    });
                }
            }

            return new JObject(destinyProperties);
        }

        /// <summary>
        /// Genera el objeto que almacena las opciones de bitrate a mostrar
        /// </summary> 
        /// <param name="min">Mínimo</param>
        /// <param name="max">Máximo</param>
        /// <param name="addExtremes">Indica que se añadirán los extremos a la lista de bitrates</param>
        private BitRateOptions GenerateBitRateOptions(int min, int max, bool addExtremes)
        {
            // The list is built from the rounded bounds, then trimmed to the raw min and max. For
            // example, if the rounded bounds were 512 and 2048 with a divisor of 512, the steps
            // give 512, 1024, 1536 and 2048, and 0 is appended last.
            BitRateOptions options = new BitRateOptions();

            options.Minimum = RoundBitRate(min);
            options.Maximum = RoundBitRate(max);

            // The step size comes from the rounded minimum, and every generated option is that
            // minimum plus a whole number of steps.
            int bitratedivisor = BitRateDivisor(options.Minimum);
            int temp = options.Minimum;
            
            while (temp < options.Maximum)
            {
                options.Options.Add(temp);
                temp += bitratedivisor;
            }
            
            // The rounded maximum is added even when the steps do not land on it exactly.
            options.Options.Add(options.Maximum);

            // Rounding can move the bounds outside [min, max], and such values are removed below.
            // The raw extremes are only guaranteed to appear when addExtremes is true.
            if(addExtremes)
            {
                options.Options.Add(min);
                options.Options.Add(max);
            }

            // Sorting happens before Distinct, and Distinct keeps the first occurrence in order,
            // so the list stays ascending.
            options.Options = options.Options
            .Where(i => i >= min && i <= max)
            .OrderBy(i => i)
            .Distinct().ToList();

            // All devices have an off option of bitrate (0) 
            options.Options.Add(0);
         
            // Because 0 is appended after sorting, it is the last item rather than the first.
            return options;
        }

        /// <summary>
        /// Takes the binary digits of intValue, left-padded with zeros to padding digits, then
        /// reversed so index 0 is the least significant bit. For example, 5 with padding 4 gives
        /// "0101", which becomes [true, false, true, false]. Longer binary strings are not cut to
        /// padding.
        /// </summary>
        private bool[] UIntToBoolArray(int intValue, int padding)
        {
            return Convert.ToString(intValue, 2)
                .PadLeft(padding, '0')       
                .Select(c => int.Parse(c.ToString()) == 1)
                .Reverse()
                .ToArray();
        }

        #endregion

        #region Encoders Conversions

        /// <summary>
        /// Obtiene la calidad de video del Json del dispositivos
        /// </summary> 
        /// <param name="videoToken">Fragmento del Json de la camara para obtener la compresion de video</param>
        private VideoCompressionType? GetCompressionFromToken(JToken videoToken)
        {
            // Returns null when Compression is missing or JSON null, so callers must handle the
            // absent case.
            if (videoToken["Compression"] != null && videoToken["Compression"].Type != JTokenType.Null)
            {
                VideoCompressionType? compression = DeviceSettingsMapper.GetVideoCompressionByString(
                    videoToken["Compression"].Value<string>()
                    );

                //HotFix para detectar codificaciones en H264 que no devuelve bien la tarjeta
                
                if (compression.HasValue && DeviceSettingsMapper.IsVideoCompressionH264(compression.Value))
                {
                    // For H.264 variants the Profile field decides the final value. A recognised
                    // profile replaces the compression with the profile-specific type, and a NONE
                    // profile keeps the mapper's result.
                    if (videoToken["Profile"] != null && videoToken["Profile"].Type != JTokenType.Null)
                    {
                        H264ProfileRank profile = DeviceSettingsMapper.GetProfileByString(
                            videoToken["Profile"].Value<string>()
                            );

                        if (profile != H264ProfileRank.NONE)
                        {
                            compression = DeviceSettingsMapper.GetVideoByProfile(profile);
                        };
                    }
                }

                return compression;
            }

            return null;
        }

        #endregion 

        #region JObject Generation

        /// <summary>
        /// Genera el objeto AudioVideoEncoder a partir de la informacion de la camara
        /// </summary>
        /// <param name="properties">Informacion a modificar en el objeto de salida</param>
        private JObject ConstructAudioVideoJObject(AudioVideoEncoderProperties properties)
        {
            // Builds the write-side counterpart of GetCompressionFromToken: H.264 variants are
            // sent as plain H_264 plus a Profile string.
            JObject audioChannel = new JObject();

            #region Audio Config

            audioChannel["Audio"] = new JObject();
            audioChannel["Audio"]["Compression"] = DeviceSettingsMapper.GetAudioByValue(properties.AudioCompressionType);

            audioChannel["AudioEnable"] = properties.IsAudioEnabled;

            #endregion Audio Config

            #region Video Config

            audioChannel["Video"] = new JObject();

            // A BitRate of 0 selects the personalised bitrate instead, so 0 is treated as "custom"
            // rather than as a real value here.
            if (properties.BitRate != 0)
                audioChannel["Video"]["BitRate"] = properties.BitRate;
            else
                audioChannel["Video"]["BitRate"] = properties.PersonalizedBitRate;

            audioChannel["Video"]["BitRateControl"] = properties.BitRateControl.ToString();
            audioChannel["Video"]["FPS"] = properties.FPS;
            // GetResolution returns (width, height) for the given video standard, so Item2 is the
            // height and Item1 is the width.
            audioChannel["Video"]["Height"] = properties.ResolutionType.GetResolution(properties.VideoStandard).Item2;
            audioChannel["Video"]["Quality"] = (int)properties.BitRateQuality;
            audioChannel["Video"]["Width"] = properties.ResolutionType.GetResolution(properties.VideoStandard).Item1;

            // Non-H.264 codecs still get a Profile field, filled with the string for
            // H264ProfileRank.NONE.
            if (DeviceSettingsMapper.IsVideoCompressionH264(properties.VideoCompressionType))
            {
                audioChannel["Video"]["Compression"] = DeviceSettingsMapper.GetVideoByValue(VideoCompressionType.H_264);
                audioChannel["Video"]["Profile"] = DeviceSettingsMapper.GetProfileByVideoValue(properties.VideoCompressionType);
            }
            else
            {
                audioChannel["Video"]["Compression"] = DeviceSettingsMapper.GetVideoByValue(properties.VideoCompressionType);
                audioChannel["Video"]["Profile"] = DeviceSettingsMapper.GetProfileByValue(H264ProfileRank.NONE);
            }

            audioChannel["VideoEnable"] = properties.IsVideoEnabled;

            #endregion Video Config

            return audioChannel;
        }

        /// <summary>
        /// Genera el objeto AudioVideoEncoder de tipo foto a partir de la informacion de la camara
        /// </summary>
        /// <param name="properties">Informacion a modificar en el objeto de salida</param>
        private JObject ConstructPhotoJObject(PhotoEncoderProperties properties, string videoStandard)
        {
            // Photo settings reuse the video encoder layout: FPS carries the photo interval and
            // Width/Height carry the photo size for the given video standard.
            JObject encoder = new JObject();

            #region Picture Config

            encoder["Video"] = new JObject();
            encoder["Video"] = new JObject();
            encoder["Video"]["FPS"] = properties.PhotoInterval;
            encoder["Video"]["Height"] = properties.PhotoSize.GetResolution(videoStandard).Item2;
            encoder["Video"]["Quality"] = (int)properties.PhotoQuality;
            encoder["Video"]["Width"] = properties.PhotoSize.GetResolution(videoStandard).Item1;

            // SnapEnable is only written when the properties say the device supports it, so the
            // key is otherwise left out.
            if (properties.HasSnapEnable)
            {
                encoder["SnapEnable"] = properties.SnapEnable;
            }

            #endregion Picture Config

            return encoder;
        }

        private JObject RemoteDevicesToJObject(List<RemoteDevice> remoteDevices, string listString)
        {
            var remoteDeviceList = new JObject();

            //Geet a Dictionary of Key: "DeviceId" and Value: Json Value
            var parsedDevices = JObject.Parse(listString);

            // listString is an object keyed by device id. The Path of each top-level value is its
            // property name, which is compared with RemoteDevice.DeviceId.
            foreach (var parsedDevice in parsedDevices.Values())
            {
                string deviceId = parsedDevice.Path;
                // Each entry is re-parsed into its own JObject, so fields the model does not set
                // keep the values the device sent.
                JObject remote = JObject.Parse(parsedDevice.ToString());

                RemoteDevice device = remoteDevices.FirstOrDefault(d => d.DeviceId == deviceId);
                // Entries with no matching RemoteDevice are left out of the returned object
                // entirely, not copied unchanged.
                if (device == null)
                {
                    continue;
                }

                remote["Name"] = device.Name;
                remote["Address"] = device.Address;
                remote["ProtocolType"] = device.Protocol.ToString();
                remote["UserName"] = device.Username;
                remote["Password"] = device.Password;
                remote["DeviceType"] = device.Type;
                remote["RemoteChannel"] = device.RemoteChannel;
                // Keeps the device's own encoding of Enable. If it was sent as "0" or "1", a
                // number is written back. Otherwise, for example a JSON boolean, which reads as
                // "True" or "False", a boolean is written.
                if (remote["Enable"].Value<string>() == "0" || remote["Enable"].Value<string>() == "1")
                {
                    remote["Enable"] = device.Enabled ? 1 : 0;
                }
                else
                {
                    remote["Enable"] = device.Enabled;
                }
                // Vendor is set to the same protocol name as ProtocolType.
                remote["Vendor"] = device.Protocol.ToString();

                // ONVIF devices take their port in HttpPort, while other protocols use Port.
                if (device.Protocol == RemoteDeviceProtocolType.Onvif)
                {
                    remote["HttpPort"] = device.Port;
                }
                else
                {
                    remote["Port"] = device.Port;
                }

                remoteDeviceList[deviceId] = remote;
            }

            return remoteDeviceList;
        }


        /// <summary>
        /// Reads the remote devices from JSON, then fills each device's RemoteChannel from the
        /// matrix camera info, matching nUniqueChannel against LocalChannel.
        /// </summary>
        private List<RemoteDevice> RemoteDeviceInfoToList(JToken jTokenRemotes, List<Structs.DH_MATRIX_CAMERA_INFO> matrixRemotes)
        {
            var remoteDevices = JTokenToRemoteDevices(jTokenRemotes);

            // Only matrix entries whose nUniqueChannel equals some device's LocalChannel are kept.
            // If none match, RemoteChannel is left as JTokenToRemoteDevices produced it.
            var matrixItems = matrixRemotes
                .OrderBy(info => info.nUniqueChannel)
                .ToList()
                .FindAll(info => remoteDevices.Exists(device => info.nUniqueChannel == device.LocalChannel));

            if (matrixItems.Count > 0)
            {
                // Each device object is updated in place, with RemoteChannel taken from the first
                // kept entry that has the same unique channel.
                remoteDevices = remoteDevices.Select(device =>
                {
                    device.RemoteChannel = matrixItems
                    .FirstOrDefault(info => info.nUniqueChannel == device.LocalChannel)
                    .nChannelID;

                    return device;
                })
                .ToList();
            }

            // The result is ordered by local channel, whatever the order of the JSON or the matrix
            // list.
            return remoteDevices
                .OrderBy(device => device.LocalChannel)
                .ToList();
        }

        #endregion
    }
}
