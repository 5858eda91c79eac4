/*
 * Record and snapshot flag types with explicit values 0 to 14 and no gaps between them.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_RECORD_SNAP_FLAG_TYPE
    {
        FLAG_TYPE_TIMING = 0,            // 定时录像/定时抓拍
        FLAG_TYPE_MANUAL = 1,            // 手动录像/手动抓拍
        FLAG_TYPE_MARKED = 2,            // 标记录像
        FLAG_TYPE_EVENT = 3,             // 事件录像/事件抓拍
        FLAG_TYPE_MOSAIC = 4,            // 视频马赛克/抓拍马赛克
        FLAG_TYPE_CUTOUT = 5,            // 视频抠像/抓拍抠像
        FLAG_TYPE_LEAVE_WORD = 6,        // 视频留言
        FLAG_TYPE_TALKBACK_LOCAL_SIDE = 7,   // 本地对讲录像
        FLAG_TYPE_TALKBACK_REMOTE_SIDE = 8,  // 远程对讲录像
        FLAG_TYPE_SYNOPSIS_VIDEO = 9,    // 智能视频摘要录像
        FLAG_TYPE_ORIGINAL_VIDEO = 10,   // 逻辑存储原始视频
        FLAG_TYPE_PRE_ORIGINAL_VIDEO = 11,   // 逻辑存储前置原始视频
        FLAG_TYPE_BLACK_PLATE = 12,          // 消除视频拼接录像时的黑边
        FLAG_TYPE_ORIGINAL_PIC = 13,     // 逻辑存储原始图片
        FLAG_TYPE_CARD = 14,             // 刷卡事件图片
        /// <summary>
        /// MAX is fixed at 128 rather than following CARD, so values 15 to 127 have no member and
        /// adding a flag below it does not move MAX.
        /// </summary>
        FLAG_TYPE_MAX = 128,
    }
}
