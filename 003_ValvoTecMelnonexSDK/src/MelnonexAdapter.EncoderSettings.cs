/*
 * Turns device JSON into a sorted list of RemoteDevice objects, merges device-side JSON settings
 * into software-side JSON so that missing keys are filled in, and loads an encoder's capability
 * lists from its channel. The two merge routines differ. AddDeepMissingParams builds a new object
 * from the destination's properties plus any origin properties it lacks. DeepCopyMissingParams
 * writes missing origin values into the destination object itself and recurses through
 * DeepCopyMissingParamsArray. FillEncoderWithCaps queries the encode caps once, passes them to the
 * FillWithCaps overloads for each stream or photo property, and then sorts each supported list.
 */
#region Imports

using MoreLinq;
using NetSDKCS;
using Newtonsoft.Json.Linq;
using ValvoTec.Core;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace ValvoTec.MelnonexSDK
{
	public partial class MelnonexAdapter
	{
		/// <summary>
		/// Each child must be a JProperty whose name ends in the local channel digits and whose
		/// value is the device object; the cast throws otherwise. Null results are dropped, and the
		/// list is ordered by LocalChannel.
		/// </summary>
		private List<RemoteDevice> JTokenToRemoteDevices(JToken remoteDevices)
		{
			List<RemoteDevice> devices = remoteDevices.Select(deviceKey =>
			{
				if (deviceKey == null || deviceKey.First() == null)
				{
					return null;
				}

				var deviceJToken = deviceKey.First();
				// Takes the last one or two digits of the property name, so "dev_12" gives 12 and
				// "dev_5" gives 5. If the name has no trailing digit, int.Parse below throws.
				Regex digitsRegex = new Regex(@"(\d\d?){1}$");
				var deviceId = ((JProperty)deviceKey).Name;
				RemoteDevice device = new RemoteDevice();
				device.Name = (string)deviceJToken["Name"];
				device.Address = (string)deviceJToken["Address"];

				var protocolValue = (string)deviceJToken["ProtocolType"];
				// Any protocol text containing "melnonex" in any case maps to Melnonex; other text must
				// match an enum name ignoring case, or Enum.Parse throws.
				if (protocolValue != null && protocolValue.ToLowerInvariant().Contains("melnonex"))
				{
					device.Protocol = Model.DeviceSettings.Enums.RemoteDeviceProtocolType.Melnonex2;
				}
				else if (protocolValue != null)
				{
					device.Protocol = (Model.DeviceSettings.Enums.RemoteDeviceProtocolType)Enum.Parse(typeof(Model.DeviceSettings.Enums.RemoteDeviceProtocolType), protocolValue, true);
				}
				else
				{
					device.Protocol = Model.DeviceSettings.Enums.RemoteDeviceProtocolType.Melnonex2;
				}

				int port;
				// A missing or non-numeric Port becomes 0.
				device.Port = int.TryParse(((string)deviceJToken["Port"]), out port) ? port : 0;
				if (deviceJToken["RemoteChannel"] != null)
				{
					// Reuses the port variable as the parse target, so a RemoteChannel of "3" sets
					// CanSetRemoteChannel true and RemoteChannel 3, while "x" gives false and 0.
					device.CanSetRemoteChannel = int.TryParse(((string)deviceJToken["RemoteChannel"]), out port);
					device.RemoteChannel = device.CanSetRemoteChannel ? port : 0;
				}
				else
				{
					device.CanSetRemoteChannel = false;
					device.RemoteChannel = 0;
				}
				device.Username = (string)deviceJToken["UserName"];
				device.Password = (string)deviceJToken["Password"];
				// DeviceType takes precedence over DeviceClass; if neither is present, Type is
				// empty. The string is converted implicitly to JToken for the helper.
				device.Type = deviceJToken["DeviceType"] != null ? JTokenToUTF8Encoding(((string)deviceJToken["DeviceType"])) : deviceJToken["DeviceClass"] != null ? JTokenToUTF8Encoding(((string)deviceJToken["DeviceClass"])) : "";
				// Keeps the RemoteChannel parsed above when it parsed, else RemoteChannel is 0;
				// CanSetRemoteChannel still reflects whether the "RemoteChannel"
				// value parsed.
				device.RemoteChannel = device.CanSetRemoteChannel ? device.RemoteChannel : 0;
				device.LocalChannel = int.Parse(digitsRegex.Match(deviceId).Value);
				// The explicit bool cast throws if "Enable" is absent or not convertible.
				device.Enabled = (bool)deviceJToken["Enable"];
				device.DeviceId = deviceId;

				// For Onvif devices the port is replaced with HttpPort, and falls back to 0 if
				// HttpPort does not parse.
				if (device.Protocol == RemoteDeviceProtocolType.Onvif)
				{
					device.Port = int.TryParse(((string)deviceJToken["HttpPort"]), out port) ? port : 0;
				}
				// Only an empty Name falls back to Address; a null Name stays null.
				if (device.Name == "")
				{
					device.Name = device.Address;
				}

				return device;
			}).ToList();
			devices.RemoveAll(d => d == null);

			return devices.OrderBy(device => device.LocalChannel).ToList();
		}

		/// <summary>
		/// Trims the value and round-trips it through ASCII bytes. Any non-ASCII character is
		/// replaced by '?', so "Câmera" becomes "C?mera".
		/// </summary>
		private string JTokenToUTF8Encoding(JToken value)
		{
			if (value == null)
			{
				return "";
			}

			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(((string)value).Trim());
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Adds the parameters of the device settings that are missing in the software settings
		/// </summary>
		/// <param name="origin">Device original settings of encoder</param>
		/// <param name="destiny">Software settings of encoder</param>
		/// <returns>Return the software settings adding all missing parameters from device settings</returns>
		private JObject AddDeepMissingParams(JToken origin, JToken destiny)
		{
			// destiny is the parameter that will receive the origin parameters that it doesn't have yet
			// lets create a list of the settings that will be added to the destiny
			List<JProperty> destinyProperties = new List<JProperty>();
			// When origin is an array, only its first element is merged; indexing an empty array
			// throws.
			JObject originObject = origin as JObject;
			if (originObject == null && origin is JArray)
			{
				originObject = ((JArray)origin)[0] as JObject;
			}

			// If destiny is not an object, the result is an empty JObject and no origin properties
			// are added.
			if ((destiny as JObject) != null)
			{
				destinyProperties = ((JObject)destiny).Properties().ToList();

				if (originObject != null)
				{
					originObject.Properties().ToList().ForEach(originProperty =>
					{
						JProperty destinyPropertyAdd = destinyProperties.FirstOrDefault(d => d.Name == originProperty.Name);
						if (destinyPropertyAdd == null)
						{
							// The origin property is added only when destiny has no property with
							// the same name; existing values are never replaced.
							destinyProperties.Add(originProperty);
						}
						else
						{
							if (destinyPropertyAdd.Value.Type == JTokenType.Object && originProperty.Value.Type == JTokenType.Object)
							{
								// Nested objects are merged recursively, and the result replaces
								// the destiny property's value.
								destinyPropertyAdd.Value = AddDeepMissingParams(originProperty.Value, destinyPropertyAdd.Value);
							}
							else if (destinyPropertyAdd.Value.Type == JTokenType.Array && originProperty.Value.Type == JTokenType.Array)
							{
								var destinyPropertyArray = destinyPropertyAdd.Value as JArray;
								var originPropertyArray = originProperty.Value as JArray;

								if (destinyPropertyArray != null && originPropertyArray != null)
								{
									// Array elements are paired by index up to the shorter length,
									// and only object/object pairs are merged. Unlike
									// DeepCopyMissingParams, extra origin elements are not
									// appended.
									for (int i = 0; i < destinyPropertyArray.Count && i < originPropertyArray.Count; i++)
									{
										if (destinyPropertyArray[i].Type == JTokenType.Object && originPropertyArray[i].Type == JTokenType.Object)
										{
											destinyPropertyArray[i] = AddDeepMissingParams(originPropertyArray[i], destinyPropertyArray[i]);
										}
									}
								}
							}
						}
					});
				}
			}

			return new JObject(destinyProperties);
		}

		/// <summary>
		/// Copies the missing parameters of origin into destiny, the existing properties will **not** be overriden
		/// </summary>
		/// <param name="origin"></param>
		/// <param name="destiny"></param>
		/// <returns></returns>
		private JObject DeepCopyMissingParams(JToken origin, JToken destiny)
		{
			// set the default value
			JObject originObject = origin as JObject;
			// An array origin contributes only its first element, and an empty or non-object
			// origin becomes an empty object. Destiny gets the same treatment below, so an array
			// destiny yields an object result.
			if (originObject == null && origin is JArray)
			{
				originObject = ((JArray)origin).FirstOrDefault() as JObject;
			}

			if (originObject == null)
			{
				originObject = new JObject();
			}

			JObject destinyObject = destiny as JObject;
			if (destinyObject == null && destiny is JArray)
			{
				destinyObject = ((JArray)destiny).FirstOrDefault() as JObject;
			}

			if (destinyObject == null)
			{
				destinyObject = new JObject();
			}

			originObject.Properties().ToList().ForEach(originProperty =>
			{
				// A key that is absent or explicitly JSON null in destiny takes origin's value.
				if (destinyObject[originProperty.Name] == null || destinyObject[originProperty.Name].Type == JTokenType.Null)
				{
					destinyObject[originProperty.Name] = originProperty.Value;
				}
				else
				{
					if (originProperty.Value is JArray && destinyObject[originProperty.Name] is JArray)
					{
						var originPropertyArray = (JArray)originProperty.Value;
						var destinyPropertyArray = destinyObject[originProperty.Name] as JArray;

						// Elements shared by both arrays are merged by index. Origin's extra tail
						// is then appended, so destiny [a] with origin [x, y] becomes [merge(x,
						// a), y].
						for (var index = 0; index < destinyPropertyArray.Count && index < originPropertyArray.Count; index++)
						{
							destinyPropertyArray[index] = DeepCopyMissingParamsArray(originPropertyArray[index], destinyPropertyArray[index]);
						}

						for (int index = destinyPropertyArray.Count; index < originPropertyArray.Count; index++)
						{
							destinyPropertyArray.Add(originPropertyArray[index]);
						}
					}
					else if (originProperty.Value is JObject && destinyObject[originProperty.Name] is JObject)
					{
						destinyObject[originProperty.Name] = DeepCopyMissingParams(originObject[originProperty.Name], destinyObject[originProperty.Name]);
					}
				}
			});

			// destinyObject has already been modified in place; the returned object is built from
			// its properties.
			return new JObject(destinyObject.Properties().ToList());
		}

		/// <summary>
		/// Dispatches on destiny's type. Destiny arrays merge element-wise with an origin array,
		/// destiny objects go through DeepCopyMissingParams, and any other destiny value, including
		/// an array paired with a non-array origin, is returned unchanged.
		/// </summary>
		private JToken DeepCopyMissingParamsArray(JToken origin, JToken destiny)
		{
			if ((destiny as JArray) != null)
			{
				if ((origin as JArray) != null)
				{
					var originPropertyArray = (JArray)origin;
					var destinyPropertyArray = (JArray)destiny;

					for (var index = 0; index < destinyPropertyArray.Count && index < originPropertyArray.Count; index++)
					{
						destinyPropertyArray[index] = DeepCopyMissingParamsArray(originPropertyArray[index], destinyPropertyArray[index]);
					}

					for (int index = destinyPropertyArray.Count; index < originPropertyArray.Count; index++)
					{
						destinyPropertyArray.Add(originPropertyArray[index]);
					}
					return destinyPropertyArray;
				}
				else
				{
					return destiny;
				}
			}
			else if ((destiny as JObject) != null)
			{
				return DeepCopyMissingParams(origin, destiny);
			}
			else
			{
				return destiny;
			}
		}

		//fills the capabilities for any encoder settings
		private void FillEncoderWithCaps(Channel channel, EncoderDeviceSettings encoderSettings, bool isAudioVideo)
		{
			var encodeConfig = ConfigManagerGetConfig(channel, "Encode");
			NET_OUT_ENCODE_CFG_CAPS encodeCaps;
			// IsEnabled records whether the caps query succeeded, but the fill steps below still
			// run with whatever encodeCaps holds.
			var wasCapsRetrieved = GetEncodeCaps(channel, out encodeCaps);
			encoderSettings.IsEnabled = wasCapsRetrieved;
			if (isAudioVideo)
			{
				encoderSettings.MainStreamAVProperties.ForEach((property, index) =>
				{
					// The loop index is passed along so each main stream reads its own entry from
					// the caps.
					FillWithCaps(channel, property, encodeCaps, true, index);
				});

				encoderSettings.ValidExtraStreams = encodeCaps.nExtraFormCaps;
				FillWithCaps(channel, encoderSettings.ExtraStreamAVProperties, encodeCaps, false, 0);

				encoderSettings.MainStreamAVProperties.ForEach((property, index) =>
				{
					// Each list is sorted by Item1 and then Item2 of its first dictionary value;
					// First throws on an entry whose dictionary is empty.
					property.SupportedResolutionAndFps = property.SupportedResolutionAndFps.OrderBy(i => i.Item1.Values.First().Item1).ThenBy(i => i.Item1.Values.First().Item2).ToList();
					property.SupportedAudioCompressionType = property.SupportedAudioCompressionType.OrderBy(i => i).ToList();
					property.SupportedVideoCompressionType = property.SupportedVideoCompressionType.OrderBy(i => i).ToList();
				});
				encoderSettings.ExtraStreamAVProperties.SupportedResolutionAndFps = encoderSettings.ExtraStreamAVProperties.SupportedResolutionAndFps.OrderBy(i => i.Item1.Values.First().Item1).ThenBy(i => i.Item1.Values.First().Item2).ToList();
				encoderSettings.ExtraStreamAVProperties.SupportedAudioCompressionType = encoderSettings.ExtraStreamAVProperties.SupportedAudioCompressionType.OrderBy(i => i).ToList();
				encoderSettings.ExtraStreamAVProperties.SupportedVideoCompressionType = encoderSettings.ExtraStreamAVProperties.SupportedVideoCompressionType.OrderBy(i => i).ToList();
			}
			else //is only Photo
			{
				// Photo-only encoders skip the stream caps and read sizes from the "SnapInfo"
				// config for each photo property instead.
				encoderSettings.PhotoProperties.ForEach((property, index) =>
				{
					FillWithCaps(channel, property);
				});

				encoderSettings.PhotoProperties.ForEach((property, index) =>
				{
					property.SupportedPhotoSizes = property.SupportedPhotoSizes.OrderBy(i => i.Values.First().Item1).ThenBy(i => i.Values.First().Item2).ToList();
				});
			}
		}

		private void FillWithCaps(Channel channel, PhotoEncoderProperties encoderProperties)
		{
			// Reads a colon-separated list of size numbers, so "3:7" is parsed to 3 and 7 and each
			// is mapped with ImageSizeType.GetByNumber. Int32.Parse throws on a non-numeric part.
			var encodeConfig = ConfigManagerGetConfig(channel, "SnapInfo");
			if (IsValidResult(encodeConfig))
			{
				string[] sizeAvailable = ((string)encodeConfig["SnapInfo"]["Size"]).Split(':');
				// Appends to the existing list, so calling this again on the same properties adds
				// duplicates.
				encoderProperties.SupportedPhotoSizes.AddRange(sizeAvailable.Select(s => ImageSizeType.GetByNumber(Int32.Parse(s))).ToList());
			}
			// Adds the currently configured size when the device did not report it, so the current
			// value stays in the supported list.
			if (encoderProperties.PhotoSize != null && !encoderProperties.SupportedPhotoSizes.Contains(encoderProperties.PhotoSize))
			{
				encoderProperties.SupportedPhotoSizes.Add(encoderProperties.PhotoSize);
			}
			encoderProperties.SupportedPhotoSizes = encoderProperties.SupportedPhotoSizes.OrderBy(i => i.Values.First().Item1).ThenBy(i => i.Values.First().Item2).ToList();
		}
	}
}
