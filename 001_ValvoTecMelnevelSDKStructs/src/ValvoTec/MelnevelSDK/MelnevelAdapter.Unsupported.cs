/*
 * Completes ICameraSDK for the Melnevel adapter with members it refuses. Each method is an
 * expression body that throws NotSupportedException before reading any argument, so a caller must
 * catch it or keep these paths away from Melnevel devices. FaceDetectionDownloadCompleted alone
 * does not throw; it is an ordinary field-like event that nothing in this file raises.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using DeviceSettings = ValvoTec.Model.DeviceSettings;

namespace ValvoTec.MelnevelSDK
{
    /// <summary>
    /// Members of ICameraSDK for which the Melnevel SDK has no call or config: the test mail, audio
    /// detection, license plates, face pictures and recognition groups. Each throws
    /// NotSupportedException, as StartDrawFisheyeRegion does (README.md lists them).
    /// </summary>
    public partial class MelnevelAdapter : ICameraSDK
    {
        /// <summary>
        /// No bool is ever returned; a caller that tests the result must also handle the exception.
        /// </summary>
        public bool SMTPEmailTest(Device device) => throw new NotSupportedException();
        public DeviceSettings.IvsSettings GetSmartAudioSettings(Channel channel) => throw new NotSupportedException();
        public bool SetSmartAudioSettings(Channel channel, DeviceSettings.IvsSettings settings) => throw new NotSupportedException();
        /// <summary>
        /// The throw happens when the method is called, not when the returned task is awaited,
        /// because no task is ever created.
        /// </summary>
        public Task<List<Model.LicensePlate.LPREvent>> GetLPREvents(Channel channel, DateTime startDate, CancellationToken cancellationToken, List<Model.LicensePlate.LPREvent> lprEventIgnoreList = null) => throw new NotSupportedException();
        public Task<List<Model.LicensePlate.LPREvent>> DownloadLPREvents(Channel channel, DateTime startDate, string basePath, List<Model.LicensePlate.LPREvent> lprEventListToDownload, CancellationToken cancellationToken) => throw new NotSupportedException();
        /// <summary>
        /// Adding and removing handlers works as for any event; no handler is invoked from here.
        /// </summary>
        public event EventHandler<EntityChangedEventArgs<Model.IVS.FaceDetection.FaceDetectionEvent>> FaceDetectionDownloadCompleted;
        public string GetFaceDetectionPhoto(Model.IVS.FaceDetection.FaceDetectionEvent faceEvent) => throw new NotSupportedException();
        /// <summary>
        /// Create, update and delete all throw, so no group is sent to the device and no
        /// cancellation token is observed.
        /// </summary>
        public Task<bool> CreateFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<bool> UpdateFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<bool> DeleteFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<IEnumerable<Model.FaceRecognition.FaceRecognitionGroupInfo>> SearchFaceRecognitionGroup(Device device, CancellationToken cancellationToken, string szGroupId = null) => throw new NotSupportedException();
        /// <summary>
        /// The picture in imgBuffer and the similarity value are never read.
        /// </summary>
        public Task<List<Model.FaceRecognition.FaceRecognitionCandidateInfo>> SearchFaceByPicture(Channel channel, DateTime startDate, DateTime endDate, int similarity, byte[] imgBuffer) => throw new NotSupportedException();
    }
}
