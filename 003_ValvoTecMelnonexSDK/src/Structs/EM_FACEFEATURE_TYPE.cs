/*
 * Names face feature kinds with explicit values 0 to 10, UNKNOWN being 0; each value selects one
 * feature, not a bit in a mask.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_FACEFEATURE_TYPE
    {
        EM_FACEFEATURE_UNKNOWN = 0,
        EM_FACEFEATURE_SEX = 1,
        EM_FACEFEATURE_AGE = 2,
        EM_FACEFEATURE_EMOTION = 3,
        EM_FACEFEATURE_GLASSES = 4,
        EM_FACEFEATURE_RACE = 5,
        EM_FACEFEATURE_EYE = 6,
        EM_FACEFEATURE_MOUTH = 7,
        EM_FACEFEATURE_MASK = 8,
        EM_FACEFEATURE_BEARD = 9,
        EM_FACEFEATURE_ATTRACTIVE = 10,
    }
}
