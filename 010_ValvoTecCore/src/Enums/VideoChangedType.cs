/*
 * Changed is zero and RecordingCancelled one.
 */
namespace ValvoTec.Core.Enums
{
    public enum VideoChangedType
    {
        Changed,
        RecordingCancelled
    }
}
