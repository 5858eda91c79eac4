/*
 * Play type codes 0 to 12: one plain play at 0, two main variants, three sub variants, then seven
 * multiplay entries numbered 6 to 12.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum NET_RealPlayType
    {
        NET_RType_Realplay = 0,
        NET_RType_Main_Realplay2 = 1,
        NET_RType_Main_Realplay3 = 2,
        NET_RType_Sub_Realplay_1 = 3,
        NET_RType_Sub_Realplay_2 = 4,
        NET_RType_Sub_Realplay_3 = 5,
        NET_RType_Multiplay_1 = 6,
        NET_RType_Multiplay_4 = 7,
        NET_RType_Multiplay_6 = 8,
        NET_RType_Multiplay_8 = 9,
        NET_RType_Multiplay_9 = 10,
        NET_RType_Multiplay_12 = 11,
        NET_RType_Multiplay_16 = 12,
    }
}
