/*
 * Enumerates clothing categories with explicit values 0 to 8; UNKNOWN is 0, which is also the
 * value of any zero-initialised field of this type.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_CLOTHES_TYPE
    {
        EM_CLOTHES_TYPE_UNKNOWN = 0,
        EM_CLOTHES_TYPE_LONG_SLEEVE = 1,
        EM_CLOTHES_TYPE_SHORT_SLEEVE = 2,
        EM_CLOTHES_TYPE_TROUSERS = 3,
        EM_CLOTHES_TYPE_SHORTS = 4,
        EM_CLOTHES_TYPE_SKIRT = 5,
        EM_CLOTHES_TYPE_WAISTCOAT = 6,
        EM_CLOTHES_TYPE_MINIPANTS = 7,
        EM_CLOTHES_TYPE_MINISKIRT = 8,
    }
}
