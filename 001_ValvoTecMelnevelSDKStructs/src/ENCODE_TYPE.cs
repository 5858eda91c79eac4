/*
 * Internal stream type codes; the values skip 1, 5 and 6, so they cannot serve as indices.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    enum ENCODE_TYPE
    {
        StreamTypeEmpty = 0,
        StreamTypeH264 = 2,
        StreamTypeJpeg = 3,
        StreamTypeGeneral = 4,
        StreamTypePCM8 = 7,
        StreamTypeStd = 8,
    }
}
