/*
 * Reads and writes snapshot encoding and on-screen overlay settings for a channel through the
 * device's JSON config tables "Encode", "ChannelTitle" and "VideoWidget". Each getter reads a
 * table, checks that the "params"/"table" path is present, and copies values into a settings
 * model; on any exception it logs and marks the model invalid. Each setter reads the current table
 * first, so keys it does not touch are sent back with the edited ones. Overlay positions are
 * converted between channel pixels and a 0–8192 device grid, scaled separately on each axis from
 * MainWidth and MainHeight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetSDKCS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Helpers;
using ValvoTec.Core.Utils;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using MoreLinq;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Returns one PhotoEncoderProperties per "SnapFormat" entry. IsValid is false if the
        /// table, the array or the video standard is missing, or if an exception occurs.
        /// </summary>
        public EncoderDeviceSettings GetPhotoSettings(Channel channel)
        {
            var photoDeviceSettings = new EncoderDeviceSettings();
            try
            {
                // The video standard is fetched alongside the config because
                // ImageSizeType.GetByResolution needs it to map width and height to a size type.
                var encodeConfig = ConfigManagerGetConfig(channel, "Encode");
                var videoStandard = GetVideoStandard(channel);
                // "SnapFormat" must be a JSON array because its entries are read by index below. A
                // null, missing or non-array value returns early before any photo properties are
                // created.
                if (!IsValidResultAndParams(encodeConfig) || encodeConfig["params"]["table"] == null ||
                    encodeConfig["params"]["table"].Type == JTokenType.Null ||
                    encodeConfig["params"]["table"]["SnapFormat"] == null ||
                    encodeConfig["params"]["table"]["SnapFormat"].Type != JTokenType.Array || videoStandard == null)
                {
                    photoDeviceSettings.IsValid = false;
                    return photoDeviceSettings;
                }
                photoDeviceSettings.IsValid = true;
                var encJson = encodeConfig["params"]["table"]["SnapFormat"];
                photoDeviceSettings.PhotoProperties = new List<PhotoEncoderProperties>();
                // An empty array gives an empty PhotoProperties list that is still valid.
                for (var i = 0; i < encJson.Count(); i++)
                {
                    var photoProperties = new PhotoEncoderProperties();
                    var currentEnc = encJson[i];
                    // The stream type comes from the entry's position, not from a field: entry 0
                    // maps to enum value 0, entry 1 to value 1, and so on.
                    photoProperties.PhotoType = (EncoderStreamType)i;
                    // The snapshot interval is taken from the entry's Video FPS value as a double.
                    photoProperties.PhotoInterval = currentEnc["Video"]["FPS"].Value<double>();
                    photoProperties.PhotoQuality = (QualityType)currentEnc["Video"]["Quality"].Value<int>();
                    var width = currentEnc["Video"]["Width"].Value<int>();
                    var height = currentEnc["Video"]["Height"].Value<int>();
                    photoProperties.PhotoSize = ImageSizeType.GetByResolution(width, height, videoStandard);
                    // HasSnapEnable records whether the device reported the key at all. SnapEnable
                    // is only read when the key is present and is false otherwise.
                    photoProperties.HasSnapEnable = currentEnc["SnapEnable"] != null;
                    photoProperties.SnapEnable = photoProperties.HasSnapEnable && currentEnc["SnapEnable"].Value<bool>();
                    photoDeviceSettings.PhotoProperties.Add(photoProperties);
                }
                // Runs only after the list is fully built, so it sees every entry.
                FillEncoderWithCaps(channel, photoDeviceSettings, false);
            }
            catch (Exception e)
            {
                // IsValid is forced to false after logging, so partially filled properties are
                // never reported as valid.
                logger.HandleDeviceSettingsException(e, channel, photoDeviceSettings);
                photoDeviceSettings.IsValid = false;
            }

            return photoDeviceSettings;
        }


        /// <summary>
        /// Returns true only if the device accepts the new "Encode" table. Invalid config, a
        /// missing video standard or any exception gives false.
        /// </summary>
        public bool SetPhotoSettings(Channel channel, EncoderDeviceSettings settings)
        {
            try
            {
                // The current table is needed both for the validity check and as the base passed
                // to DeepCopyMissingParams.
                var encodeConfig = ConfigManagerGetConfig(channel, "Encode");
                var videoStandard = GetVideoStandard(channel);
                if (!IsValidResultAndParams(encodeConfig) || encodeConfig["params"]["table"] == null ||
                   encodeConfig["params"]["table"].Type == JTokenType.Null || videoStandard == null)
                {
                    return false;
                }
                // Only "SnapFormat" is built here. Every other key comes from the
                // DeepCopyMissingParams result over the current table.
                var jObject = new JObject();
                var snapFormatJsonArray = new JArray();
                // Entries are written in list order, so list position becomes the array index that
                // GetPhotoSettings maps back to a stream type.
                settings.PhotoProperties.ForEach(p => { snapFormatJsonArray.Add(ConstructPhotoJObject(p, videoStandard)); });
                jObject["SnapFormat"] = snapFormatJsonArray;
                // The object sent to the device is the one returned here, not the one built above.
                jObject = DeepCopyMissingParams(encodeConfig["params"]["table"], jObject);
                return ConfigManagerSetConfig(channel, "Encode", jObject);
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, channel, settings);
                return false;
            }
        }

        /// <summary>
        /// Reads the channel name from "ChannelTitle" and the cover and title-visibility flags from
        /// "VideoWidget". Both tables must be present, or IsValid is false.
        /// </summary>
        public EncoderDeviceSettings GetOverlapSettings(Channel channel)
        {
            var overlaySettings = new EncoderDeviceSettings();
            try
            {
                // "settings" holds the ChannelTitle table and "settings1" holds the VideoWidget
                // table. Each is checked separately below.
                var settings = ConfigManagerGetConfig(channel, "ChannelTitle");
                var settings1 = ConfigManagerGetConfig(channel, "VideoWidget");
                ConfigManagerGetConfig(channel, "PrivacyMasking");

                if (!IsValidResultAndParams(settings) || settings["params"]["table"] == null ||
                    settings["params"]["table"].Type == JTokenType.Null ||
                    !IsValidResultAndParams(settings1) || settings1["params"]["table"] == null ||
                    settings1["params"]["table"].Type == JTokenType.Null)
                {
                    overlaySettings.IsValid = false;
                    return overlaySettings;
                }
                overlaySettings.IsValid = true;

                // The ChannelTitle table can come back as an array or as a single object. For an
                // array, only the first element's Name is used.
                if (settings["params"]["table"] is JArray)
                {
                    // A missing or null Name makes the whole result invalid, even though the
                    // widget table is fine.
                    if (settings["params"]["table"][0]["Name"] == null ||
                        settings["params"]["table"][0]["Name"].Type == JTokenType.Null)
                    {
                        overlaySettings.IsValid = false;
                        return overlaySettings;
                    }
                    overlaySettings.ChannelName = settings["params"]["table"][0]["Name"].Value<string>();
                }
                else
                {
                    if (settings["params"]["table"]["Name"] == null ||
                        settings["params"]["table"]["Name"].Type == JTokenType.Null)
                    {
                        overlaySettings.IsValid = false;
                        return overlaySettings;
                    }
                    overlaySettings.ChannelName = settings["params"]["table"]["Name"].Value<string>();
                }


                // VisibleMaskings counts covers with either blend flag set. It only covers the
                // first four entries, because the loop stops at four.
                overlaySettings.VisibleMaskings = 0;
                for (var i = 0; i < 4; i++)
                {
                    // If Covers is missing or empty, both flags are reset to false on every pass
                    // and VisibleMaskings stays 0.
                    if (settings1["params"]["table"]["Covers"] != null && settings1["params"]["table"]["Covers"].HasValues)
                    {
                        if (i >= settings1["params"]["table"]["Covers"].Count())
                        {
                            break;
                        }

                        // PreviewBlend and EncodeBlend must exist on each cover read, or
                        // Value<bool> throws and the catch marks the result invalid.
                        var preview = settings1["params"]["table"]["Covers"][i]["PreviewBlend"].Value<bool>();
                        var network = settings1["params"]["table"]["Covers"][i]["EncodeBlend"].Value<bool>();
                        if (preview || network)
                        {
                            overlaySettings.VisibleMaskings++;
                        }

                        // The local and network flags reflect only the first cover, while the
                        // count above considers all of them.
                        if (i == 0)
                        {
                            overlaySettings.IsLocalVisualizationEnabled = preview;
                            overlaySettings.IsNetworkMonitorEnabled = network;
                        }
                    }
                    else
                    {
                        overlaySettings.IsLocalVisualizationEnabled = false;
                        overlaySettings.IsNetworkMonitorEnabled = false;
                    }
                }

                // A missing ChannelTitle object or EncodeBlend key is treated as disabled rather
                // than as invalid.
                if (settings1["params"]["table"]["ChannelTitle"] == null || settings1["params"]["table"]["ChannelTitle"].Type == JTokenType.Null ||
                    settings1["params"]["table"]["ChannelTitle"]["EncodeBlend"] == null || settings1["params"]["table"]["ChannelTitle"]["EncodeBlend"].Type == JTokenType.Null)
                {
                    overlaySettings.IsChannelNameEnabled = false;
                }
                else
                {
                    overlaySettings.IsChannelNameEnabled = settings1["params"]["table"]["ChannelTitle"]["EncodeBlend"].Value<bool>();
                }


                // Same rule for the clock: an absent TimeTitle or EncodeBlend means IsClockEnabled
                // is false.
                if (settings1["params"]["table"]["TimeTitle"] == null || settings1["params"]["table"]["TimeTitle"].Type == JTokenType.Null ||
                    settings1["params"]["table"]["TimeTitle"]["EncodeBlend"] == null || settings1["params"]["table"]["TimeTitle"]["EncodeBlend"].Type == JTokenType.Null)
                {
                    overlaySettings.IsClockEnabled = false;
                }
                else
                {
                    overlaySettings.IsClockEnabled = settings1["params"]["table"]["TimeTitle"]["EncodeBlend"].Value<bool>();
                }

                // Date and time formats are fetched through separate calls and do not depend on
                // the tables above.
                overlaySettings.DateFormat = GetDateFormat(channel);
                overlaySettings.TimeFormat = GetTimeFormat(channel);
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, channel, overlaySettings);
                overlaySettings.IsValid = false;
            }

            return overlaySettings;
        }

        /// <summary>
        /// Writes the channel name, the title positions, the covers and the date/time format. The
        /// result distinguishes which of the widget and format writes failed.
        /// </summary>
        public DeviceSettingsResult SetOverlapSettings(Channel channel, EncoderDeviceSettings settings)
        {
            try
            {
                // The name is written before VideoWidget is even read, and its result is not
                // checked. A later Error return does not undo it.
                var channelOverlayObject = new JObject
                {
                    { "Name", settings.ChannelName }
                };
                ConfigManagerSetConfig(channel, "ChannelTitle", channelOverlayObject);

                // The existing widget table is edited in place and written back whole, so keys not
                // set here keep their device values.
                var widgetSettings = ConfigManagerGetConfig(channel, "VideoWidget");
                if (!IsValidResultAndParams(widgetSettings) || widgetSettings["params"]["table"] == null ||
                    widgetSettings["params"]["table"].Type == JTokenType.Null)
                {
                    return DeviceSettingsResult.Error;
                }

                // An array-shaped table cannot be edited by key, so it is rejected.
                var jObject = widgetSettings["params"]["table"] as JObject;
                if (jObject == null)
                {
                    return DeviceSettingsResult.Error;
                }

                // Pixels are scaled to an 8192-unit grid. For MainWidth 1920, gridScaleX ≈ 4.2667,
                // so pixel X 100 becomes floor(426.67) = 426.
                var gridScaleX = 8192f / channel.MainWidth;
                var gridScaleY = 8192f / channel.MainHeight;

                // The clock keeps its current grid width and height from the device Rect. Only its
                // top-left corner moves.
                var positionX = (int)Math.Floor(settings.OverlaySettings.TimePositionX * gridScaleX);
                var positionY = (int)Math.Floor(settings.OverlaySettings.TimePositionY * gridScaleY);
                var width = jObject["TimeTitle"]["Rect"][2].Value<int>() - jObject["TimeTitle"]["Rect"][0].Value<int>();
                var height = jObject["TimeTitle"]["Rect"][3].Value<int>() - jObject["TimeTitle"]["Rect"][1].Value<int>();

                // gridScale times MainWidth is about 8192. If the corner plus the width would
                // reach the edge, the corner is pulled back to 8192 minus the width. With width
                // 1000 and corner 7500, X becomes 7192.
                positionX = positionX + width < gridScaleX * channel.MainWidth
                    ? positionX
                    : (int)Math.Floor(gridScaleX * channel.MainWidth - width);
                positionY = positionY + height < gridScaleY * channel.MainHeight
                    ? positionY
                    : (int)Math.Floor(gridScaleY * channel.MainHeight - height);
                // A rectangle wider than the grid would give a negative corner, so it is floored
                // at 0.
                positionX = positionX > 0 ? positionX : 0;
                positionY = positionY > 0 ? positionY : 0;

                // The channel title uses the same steps as the clock: scale the corner, keep the
                // device size, pull back from the far edge, then floor at zero.
                var positionX1 = (int)Math.Floor(settings.OverlaySettings.NamePositionX * gridScaleX);
                var positionY1 = (int)Math.Floor(settings.OverlaySettings.NamePositionY * gridScaleY);
                var width1 = jObject["ChannelTitle"]["Rect"][2].Value<int>() - jObject["ChannelTitle"]["Rect"][0].Value<int>();
                var height1 = jObject["ChannelTitle"]["Rect"][3].Value<int>() - jObject["ChannelTitle"]["Rect"][1].Value<int>();
                positionX1 = positionX1 + width1 < gridScaleX * channel.MainWidth
                    ? positionX1
                    : (int)Math.Floor(gridScaleX * channel.MainWidth - width1);
                positionY1 = positionY1 + height1 < gridScaleY * channel.MainHeight
                    ? positionY1
                    : (int)Math.Floor(gridScaleY * channel.MainHeight - height1);

                positionX1 = positionX1 > 0 ? positionX1 : 0;
                positionY1 = positionY1 > 0 ? positionY1 : 0;

                // Rect is [left, top, right, bottom]. Right and bottom are recomputed from the new
                // corner plus the preserved size.
                jObject["TimeTitle"]["EncodeBlend"] = settings.IsClockEnabled;
                jObject["TimeTitle"]["Rect"][0] = positionX;
                jObject["TimeTitle"]["Rect"][1] = positionY;
                jObject["TimeTitle"]["Rect"][2] = positionX + width;
                jObject["TimeTitle"]["Rect"][3] = positionY + height;

                jObject["ChannelTitle"]["EncodeBlend"] = settings.IsChannelNameEnabled;
                jObject["ChannelTitle"]["Rect"][0] = positionX1;
                jObject["ChannelTitle"]["Rect"][1] = positionY1;
                jObject["ChannelTitle"]["Rect"][2] = positionX1 + width1;
                jObject["ChannelTitle"]["Rect"][3] = positionY1 + height1;
                var jArray = new JArray();
                // MaskingPositionY, MaskingWidth and MaskingHeight must have at least as many
                // entries as MaskingPositionX, since they are indexed by the same i.
                for (var i = 0; i < settings.OverlaySettings.MaskingPositionX.Count; i++)
                {
                    var positionX2 = (int)Math.Floor(settings.OverlaySettings.MaskingPositionX[i] * gridScaleX);
                    // Unlike the titles, mask sizes come from the settings and are scaled to the
                    // grid like the positions.
                    var positionY2 = (int)Math.Floor(settings.OverlaySettings.MaskingPositionY[i] * gridScaleY);
                    var width2 = (int)Math.Floor(settings.OverlaySettings.MaskingWidth[i] * gridScaleX);
                    var height2 = (int)Math.Floor(settings.OverlaySettings.MaskingHeight[i] * gridScaleY);
                    positionX2 = positionX2 + width2 < gridScaleX * channel.MainWidth
                        ? positionX2
                        : (int)Math.Floor(gridScaleX * channel.MainWidth - width2);
                    positionY2 = positionY2 + height2 < gridScaleY * channel.MainHeight
                        ? positionY2
                        : (int)Math.Floor(gridScaleY * channel.MainHeight - height2);

                    positionX2 = positionX2 > 0 ? positionX2 : 0;
                    positionY2 = positionY2 > 0 ? positionY2 : 0;

                    // Every written cover gets the same two blend flags from the settings.
                    // Per-mask visibility is not kept.
                    var jObject2 = new JObject();
                    jObject2["PreviewBlend"] = settings.IsLocalVisualizationEnabled;
                    jObject2["EncodeBlend"] = settings.IsNetworkMonitorEnabled;
                    var jArray2 = new JArray();
                    jArray2.Add(positionX2);
                    jArray2.Add(positionY2);
                    jArray2.Add(positionX2 + width2);
                    jArray2.Add(positionY2 + height2);
                    jObject2["Rect"] = jArray2;
                    jArray.Add(jObject2);
                }
                // Pads the array to four disabled covers with a zero Rect. With four or more masks
                // this loop adds nothing.
                for (var i = settings.OverlaySettings.MaskingPositionX.Count; i < 4; i++)
                {
                    var jObject2 = new JObject();
                    jObject2["PreviewBlend"] = false;
                    jObject2["EncodeBlend"] = false;
                    var jArray2 = new JArray();
                    jArray2.Add(0);
                    jArray2.Add(0);
                    jArray2.Add(0);
                    jArray2.Add(0);
                    jObject2["Rect"] = jArray2;
                    jArray.Add(jObject2);

                }

                // Covers is replaced wholesale, so any device covers beyond those built here are
                // dropped.
                jObject["Covers"] = jArray;
                var widgetResult = ConfigManagerSetConfig(channel, "VideoWidget", jObject);
                // The format write runs even if the widget write failed, so each result can be
                // reported separately.
                var dateTimeFormatResult = SetDateTimeFormat(channel, settings.DateFormat, settings.TimeFormat);
                // Both failing gives Error. Only the widget failing gives OverlaySettingsFail, and
                // only the format failing gives OverlaySetting2Fail.
                if (!widgetResult && !dateTimeFormatResult)
                {
                    return DeviceSettingsResult.Error;
                }

                if (!widgetResult)
                {
                    return DeviceSettingsResult.OverlaySettingsFail;
                }

                if (!dateTimeFormatResult)
                {
                    return DeviceSettingsResult.OverlaySetting2Fail;
                }

                return DeviceSettingsResult.Success;

            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, channel, settings);
                return DeviceSettingsResult.Error;
            }
        }

        /// <summary>
        /// The inverse of SetOverlapSettings' geometry. It converts grid Rects back to pixels and
        /// fills four entries in each masking list.
        /// </summary>
        public OverlaySettings GetOverlaySettings(Channel channel)
        {
            var overlay = new OverlaySettings();
            try
            {
                // There is no validity check on this config. A missing path throws, and the catch
                // sets IsValid to false.
                var masterConfig = ConfigManagerGetConfig(channel, "VideoWidget");
                // Division by the same scale undoes the write conversion with rounding: grid 426
                // at width 1920 gives round(99.84) = 100 pixels.
                var gridScaleX = 8192f / channel.MainWidth;
                var gridScaleY = 8192f / channel.MainHeight;

                // Title width and height are derived from the Rect corners and then scaled
                // separately.
                overlay.TimePositionX = (int)Math.Round(masterConfig["params"]["table"]["TimeTitle"]["Rect"][0].Value<int>() / gridScaleX);
                overlay.TimePositionY = (int)Math.Round(masterConfig["params"]["table"]["TimeTitle"]["Rect"][1].Value<int>() / gridScaleY);
                var width = masterConfig["params"]["table"]["TimeTitle"]["Rect"][2].Value<int>() -
                            masterConfig["params"]["table"]["TimeTitle"]["Rect"][0].Value<int>();
                var height = masterConfig["params"]["table"]["TimeTitle"]["Rect"][3].Value<int>() -
                             masterConfig["params"]["table"]["TimeTitle"]["Rect"][1].Value<int>();

                overlay.TimeWidth = (int)Math.Round(width / gridScaleX);
                overlay.TimeHeight = (int)Math.Round(height / gridScaleY);

                // A rectangle extending past the frame is moved back so its far edge lies on the
                // frame edge. Its size is kept.
                if (overlay.TimePositionX + overlay.TimeWidth > channel.MainWidth)
                {
                    overlay.TimePositionX = channel.MainWidth - overlay.TimeWidth;
                }
                if (overlay.TimePositionY + overlay.TimeHeight > channel.MainHeight)
                {
                    overlay.TimePositionY = channel.MainHeight - overlay.TimeHeight;
                }

                overlay.NamePositionX = (int)Math.Round(
                    masterConfig["params"]["table"]["ChannelTitle"]["Rect"][0].Value<int>() / gridScaleX);
                overlay.NamePositionY = (int)Math.Round(
                    masterConfig["params"]["table"]["ChannelTitle"]["Rect"][1].Value<int>() / gridScaleY);
                var width1 = masterConfig["params"]["table"]["ChannelTitle"]["Rect"][2].Value<int>() -
                             masterConfig["params"]["table"]["ChannelTitle"]["Rect"][0].Value<int>();
                var height1 = masterConfig["params"]["table"]["ChannelTitle"]["Rect"][3].Value<int>() -
                              masterConfig["params"]["table"]["ChannelTitle"]["Rect"][1].Value<int>();

                overlay.NameWidth = (int)Math.Round(width1 / gridScaleX);
                overlay.NameHeight = (int)Math.Round(height1 / gridScaleY);

                if (overlay.NamePositionX + overlay.NameWidth > channel.MainWidth)
                {
                    overlay.NamePositionX = channel.MainWidth - overlay.NameWidth;
                }
                if (overlay.NamePositionY + overlay.NameHeight > channel.MainHeight)
                {
                    overlay.NamePositionY = channel.MainHeight - overlay.NameHeight;
                }

                // The lists are cleared first, so the loop below leaves exactly four entries in
                // each of them.
                overlay.MaskingPositionX.Clear();
                overlay.MaskingPositionY.Clear();
                overlay.MaskingWidth.Clear();
                overlay.MaskingHeight.Clear();

                // The loop reads at most four covers. Positions past the device's count get the
                // default below.
                for (var i = 0; i < 4; i++)
                {
                    if (masterConfig["params"]["table"]["Covers"] != null
                        && masterConfig["params"]["table"]["Covers"].HasValues
                        && i < masterConfig["params"]["table"]["Covers"].Count())
                    {
                        overlay.MaskingPositionX.Add((int)Math.Round(
                            masterConfig["params"]["table"]["Covers"][i]["Rect"][0].Value<int>() / gridScaleX));
                        overlay.MaskingPositionY.Add((int)Math.Round(
                            masterConfig["params"]["table"]["Covers"][i]["Rect"][1].Value<int>() / gridScaleY));
                        var width2 = masterConfig["params"]["table"]["Covers"][i]["Rect"][2].Value<int>() -
                                     masterConfig["params"]["table"]["Covers"][i]["Rect"][0].Value<int>();
                        var height2 = masterConfig["params"]["table"]["Covers"][i]["Rect"][3].Value<int>() -
                                      masterConfig["params"]["table"]["Covers"][i]["Rect"][1].Value<int>();
                        // Cover sizes under 128 grid units are raised to 128 before conversion. At
                        // width 1920 that is 30 pixels.
                        if (width2 < 128)
                        {
                            width2 = 128;
                        }

                        if (height2 < 128)
                        {
                            height2 = 128;
                        }

                        // The entries were just added at index i, which holds because the lists
                        // start empty and gain exactly one entry per pass.
                        overlay.MaskingWidth.Add((int)Math.Round(width2 / gridScaleX));
                        overlay.MaskingHeight.Add((int)Math.Round(height2 / gridScaleY));

                        // Same frame clamp as the titles, applied to the entry just added.
                        if (overlay.MaskingPositionX[i] + overlay.MaskingWidth[i] > channel.MainWidth)
                        {
                            overlay.MaskingPositionX[i] = channel.MainWidth - overlay.MaskingWidth[i];
                        }
                        if (overlay.MaskingPositionY[i] + overlay.MaskingHeight[i] > channel.MainHeight)
                        {
                            overlay.MaskingPositionY[i] = channel.MainHeight - overlay.MaskingHeight[i];
                        }
                    }
                    else
                    {
                        // Absent covers get a 10×10 rectangle at the origin instead of zeros.
                        overlay.MaskingPositionX.Add(0);
                        overlay.MaskingPositionY.Add(0);
                        overlay.MaskingHeight.Add(10);
                        overlay.MaskingWidth.Add(10);
                    }

                }
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, channel, overlay);
                overlay.IsValid = false;
            }

            return overlay;
        }
        /// <summary>
        /// Derives bit rate bounds from frame rate and pixel count through a fixed divisor, then
        /// builds the options from those bounds.
        /// </summary>
        public BitRateOptions CalculateBitRateByFps(int fps, int pixelCount)
        {
            var result = new BitRateOptions();

            // Float math avoids int overflow of pixelCount times fps. For 1920×1080 at 25 fps:
            // 51,840,000 / 101376 ≈ 511.36.
            var targetRate = (float)pixelCount * (float)fps / 101376f;

            // The cast applies before the multiply, so the rate is truncated first: 511 gives a
            // minimum of 3577 and a maximum of 20440.
            result = GenerateBitRateOptions((int)targetRate * 7, (int)targetRate * 40, false);

            return result;
        }
    }
}
