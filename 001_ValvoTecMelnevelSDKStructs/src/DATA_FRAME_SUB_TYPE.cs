/*
 * Internal enum that numbers data-frame subtypes from 0 to 8.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    enum DATA_FRAME_SUB_TYPE
    {
        DataFrameSubType_Normal = 0,
        DataFrameSubType_VehicleInfo = 1,
        DataFrameSubType_StorageV4_IndexInfo = 2,
        DataFrameSubType_FishEyeHardAdjust = 3,
        DataFrameSubType_FishEyeSoftAdjust = 4,
        DataFrameSubType_DistortAdjust = 5,
        DataFrameSubType_VirtualIFrameMask = 6,
        DataFrameSubType_VideoAnalyseRule = 7,
        DataFrameSubType_VideoAnalyseAlarm = 8,
        /// <summary>
        /// Takes the next implicit value, 9, which equals the number of subtypes above, so it can
        /// bound loops or arrays over them.
        /// </summary>
        DataFrameSubType_Num,
    }
}
