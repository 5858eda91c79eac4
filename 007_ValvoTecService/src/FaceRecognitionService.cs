using Autofac.Features.Indexed;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;
using ValvoTec.Model.FaceRecognition;

namespace ValvoTec.Service
{
    /// <summary>
    /// The face libraries live on the devices: each request goes to the adapter of the device.
    /// </summary>
    public class FaceRecognitionService : IFaceRecognitionService
    {
        private readonly IIndex<ManufacturerType, ICameraSDK> _cameraSDKs;

        public FaceRecognitionService(IIndex<ManufacturerType, ICameraSDK> cameraSDKs)
        {
            _cameraSDKs = cameraSDKs;
        }

        public Task<IEnumerable<FaceRecognitionGroupInfo>> RetrieveAllFaceRecognitionGroups(Device device, CancellationToken cancellationToken)
        {
            return _cameraSDKs[device.Manufacturer].SearchFaceRecognitionGroup(device, cancellationToken);
        }
    }
}
