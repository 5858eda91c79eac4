using System;

using Newtonsoft.Json;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Model.Devices;
using System.Threading.Tasks;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.IVS.FaceDetection;
using System.Threading;
using ValvoTec.Model.FaceRecognition;

namespace ValvoTec.Core
{
	/// <summary>
	/// Routes device messages to events. Listening is per login id, so StartListenMessages must run
	/// after login and StopListenMessages before logout.
	/// </summary>
	public interface IMessageAdapter
	{
		// Messages event suscription
		event EventHandler<AlarmEventArgs> AlarmEvent;
		/// <summary>
		/// Events raised for plate, face, remote device, smart motion and live messages.
		/// </summary>
		event EventHandler<LPREventArgs> LPRAlarmEvent;
		event EventHandler<FaceDetectionEventArgs> FaceDetectionEvent;
		event EventHandler<FaceRecognitionEventArgs> FaceRecognitionEvent;
		event EventHandler<RemoteDeviceEventArgs> RemoteDevicesChanged;
		event EventHandler<AlarmEventArgs> SMDEvent;
		event EventHandler<LiveEventArgs> LiveEvent;

		// Message adapter utilities
		void SetDVRMessCallback();


		/// <summary>
		/// Starts listening for alarm events of a given Device.
		/// </summary>
		/// <param name="loginId">LoginId.</param>
		/// <param name="device">Device to listen for.</param>
		Task StartListenMessages(IntPtr loginId, Device device);

		/// <summary>
		/// Starts IVS listening for one trigger; the cancellation token is optional and defaults to
		/// null.
		/// </summary>
		Task StartListenIVS(IntPtr loginId, Device device, IvsTrigger trigger, CancellationToken? cancellationToken = default(CancellationToken?));

		/// <summary>
		/// Stops listening for alarm events of a given Device.
		/// </summary>
		/// <param name="loginId">LoginId.</param>
		void StopListenMessages(IntPtr loginId);

		/// <summary>
		/// Stops IVS listening for one trigger on the given login.
		/// </summary>
		void StopListenIVS(IntPtr loginId, Device device, IvsTrigger trigger);
	}
}
