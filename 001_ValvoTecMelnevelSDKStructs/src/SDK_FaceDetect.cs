/*
 * One face detection setting: an enable flag, an SDK_FaceRect region and the SDK_EventHandler
 * actions.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_FaceDetect
    {
        public bool bEnable;
        public SDK_FaceRect stFaceParam;
        public SDK_EventHandler hEvent;
    }
}
