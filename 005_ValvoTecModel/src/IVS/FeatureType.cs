/*
 * Face attribute codes for eyewear and expressions, with 0 as unknown; WEAR_GLASSES (1), NOGLASSES
 * (10) and WEAR_SUNGLASSES (14) are separate codes.
 */
namespace ValvoTec.Model.IVS
{
    public enum FeatureType
    {
        UNKNOWN = 0,
        WEAR_GLASSES = 1,
        SMILE = 2,
        ANGER = 3,
        SADNESS = 4,
        DISGUST = 5,
        FEAR = 6,
        SURPRISE = 7,
        NEUTRAL = 8,
        LAUGH = 9,
        NOGLASSES = 10,
        HAPPY = 11,
        CONFUSED = 12,
        SCREAM = 13,
        WEAR_SUNGLASSES = 14,
    }
}
