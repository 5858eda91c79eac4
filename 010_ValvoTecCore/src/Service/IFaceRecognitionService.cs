using ValvoTec.Model.FaceRecognition;

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for querying the face recognition groups held on a device; the call is asynchronous
    /// and honours the cancellation token.
    /// </summary>
    public interface IFaceRecognitionService
    {
        /// <summary>
        /// Gets a list of current available groups
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<FaceRecognitionGroupInfo>> RetrieveAllFaceRecognitionGroups(Device device, CancellationToken cancellationToken);
    }
}
