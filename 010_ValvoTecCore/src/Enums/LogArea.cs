/*
 * Areas used for per-area logging; CameraSDK is zero and the default.
 */
namespace ValvoTec.Core.Enums
{
    public enum LogArea 
    {
        CameraSDK,
        MelnonexAdapter,
        VideoDiagnosis,
    }
}
