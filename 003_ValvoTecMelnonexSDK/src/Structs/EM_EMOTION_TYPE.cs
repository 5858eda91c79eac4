/*
 * Lists emotion labels with explicit values 0 to 12; NORMAL at 1 and NEUTRAL at 8 are separate
 * values, so code matching either must test both.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_EMOTION_TYPE
    {
        EM_EMOTION_TYPE_UNKNOWN = 0,
        EM_EMOTION_TYPE_NORMAL = 1,
        EM_EMOTION_TYPE_SMILE = 2,
        EM_EMOTION_TYPE_ANGER = 3,
        EM_EMOTION_TYPE_SADNESS = 4,
        EM_EMOTION_TYPE_DISGUST = 5,
        EM_EMOTION_TYPE_FEAR = 6,
        EM_EMOTION_TYPE_SURPRISE = 7,
        EM_EMOTION_TYPE_NEUTRAL = 8,
        EM_EMOTION_TYPE_LAUGH = 9,
        EM_EMOTION_TYPE_HAPPY = 10,
        EM_EMOTION_TYPE_CONFUSED = 11,
        EM_EMOTION_TYPE_SCREAM = 12,
    }
}
