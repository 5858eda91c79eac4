/*
 * Face detection states with explicit values: APPEAR 1, INPICTURE 2, EXIT 3, and 0 unknown.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_FACE_DETECT_STATUS
    {
        EM_FACE_DETECT_UNKNOWN = 0,
        EM_FACE_DETECT_APPEAR = 1,
        EM_FACE_DETECT_INPICTURE = 2,
        EM_FACE_DETECT_EXIT = 3,
    }
}
