/*
 * Combination codes: 0 means none and 1 to 16 are single entries whose value matches their suffix.
 * Values 17 to 25 are range entries, such as NET_COMBIN_1_4 at 17 and NET_COMBIN_1_16 at 25.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum NetCombinType
    {
        NET_COMBIN_NONE = 0,
        NET_COMBIN_1 = 1,
        NET_COMBIN_2 = 2,
        NET_COMBIN_3 = 3,
        NET_COMBIN_4 = 4,
        NET_COMBIN_5 = 5,
        NET_COMBIN_6 = 6,
        NET_COMBIN_7 = 7,
        NET_COMBIN_8 = 8,
        NET_COMBIN_9 = 9,
        NET_COMBIN_10 = 10,
        NET_COMBIN_11 = 11,
        NET_COMBIN_12 = 12,
        NET_COMBIN_13 = 13,
        NET_COMBIN_14 = 14,
        NET_COMBIN_15 = 15,
        NET_COMBIN_16 = 16,
        NET_COMBIN_1_4 = 17,
        NET_COMBIN_5_8 = 18,
        NET_COMBIN_9_12 = 19,
        NET_COMBIN_13_16 = 20,
        NET_COMBIN_1_8 = 21,
        NET_COMBIN_9_16 = 22,
        NET_COMBIN_1_9 = 23,
        NET_COMBIN_8_16 = 24,
        NET_COMBIN_1_16 = 25,
    }
}
