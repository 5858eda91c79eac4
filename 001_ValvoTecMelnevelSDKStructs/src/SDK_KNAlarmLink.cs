/*
 * Alarm link options as ints: 0 is empty, 1 is the switch, 2 to 6 are timed durations, and 7 and 8
 * are methods. SDK_LINK_MAX_1 is 9.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_KNAlarmLink : int
    {
        SDK_LINK_EMPTY = 0,
        SDK_LINK_SWITH,         // 报警开关
        SDK_LINK_10S,           // 10s
        SDK_LINK_30S,           // 30s
        SDK_LINK_60S,           // 60s
        SDK_LINK_200S,          // 200s
        SDK_LINK_600S,          // 600s
        SDK_LINK_METHOD_1,      // 联动处理1
        SDK_LINK_METHOD_2,      // 联动处理2
        SDK_LINK_MAX_1
    };
}
