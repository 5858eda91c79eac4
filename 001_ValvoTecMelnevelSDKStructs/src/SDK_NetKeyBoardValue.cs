/*
 * Numbers remote keyboard keys in runs: keys 0 through 16 take their own values, then 10PLUS is 17
 * and DIGIT 18, leaving 19 unused, so only one member fits here before UP without a duplicate.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_NetKeyBoardValue
    {
        SDK_NET_KEY_0 = 0,
        SDK_NET_KEY_1,
        SDK_NET_KEY_2,
        SDK_NET_KEY_3,
        SDK_NET_KEY_4,
        SDK_NET_KEY_5,
        SDK_NET_KEY_6,
        SDK_NET_KEY_7,
        SDK_NET_KEY_8,
        SDK_NET_KEY_9,
        SDK_NET_KEY_10,
        SDK_NET_KEY_11,
        SDK_NET_KEY_12,
        SDK_NET_KEY_13,
        SDK_NET_KEY_14,
        SDK_NET_KEY_15,
        SDK_NET_KEY_16,
        SDK_NET_KEY_10PLUS,
        SDK_NET_KEY_DIGIT,
        /// <summary>
        /// UP restarts at 20, so the navigation, playback and split keys run 20 to 55 (SPLIT36 is
        /// 55); inserting a member in this run renumbers everything after it up to PTZ.
        /// </summary>
        SDK_NET_KEY_UP = 20,
        SDK_NET_KEY_DOWN,
        SDK_NET_KEY_LEFT,
        SDK_NET_KEY_RIGHT,
        SDK_NET_KEY_SHIFT,
        SDK_NET_KEY_PGUP,
        SDK_NET_KEY_PGDN,
        SDK_NET_KEY_RET,
        SDK_NET_KEY_ESC,
        SDK_NET_KEY_FUNC,
        SDK_NET_KEY_PLAY,
        SDK_NET_KEY_BACK,
        SDK_NET_KEY_STOP,
        SDK_NET_KEY_FAST,
        SDK_NET_KEY_SLOW,
        SDK_NET_KEY_NEXT,
        SDK_NET_KEY_PREV,
        SDK_NET_KEY_PAUSE,
        SDK_NET_KEY_FUNC_A,
        SDK_NET_KEY_FUNC_B,
        SDK_NET_KEY_REC,
        SDK_NET_KEY_SEARCH,
        SDK_NET_KEY_INFO,
        SDK_NET_KEY_ALARM,
        SDK_NET_KEY_ADDR,
        SDK_NET_KEY_BACKUP,
        SDK_NET_KEY_SPLIT,   // 多画面切换，目前 IPC KBD 有使用到
        SDK_NET_KEY_SPLIT1,
        SDK_NET_KEY_SPLIT4,
        SDK_NET_KEY_SPLIT8,
        SDK_NET_KEY_SPLIT9,
        SDK_NET_KEY_SPLIT16,
        SDK_NET_KEY_SHUT,    // 锁定
        SDK_NET_KEY_MENU,
        SDK_NET_KEY_SPLIT25,
        SDK_NET_KEY_SPLIT36,
        /// <summary>
        /// PTZ is pinned at 60, leaving 56 to 59 free, so at most four members fit after SPLIT36
        /// before values collide; the camera keys count up to AUTOPAN at 75.
        /// </summary>
        SDK_NET_KEY_PTZ = 60,
        SDK_NET_KEY_TELE,
        SDK_NET_KEY_WIDE,
        SDK_NET_KEY_IRIS_SMALL,
        SDK_NET_KEY_IRIS_LARGE,
        SDK_NET_KEY_FOCUS_NEAR,
        SDK_NET_KEY_FOCUS_FAR,
        SDK_NET_KEY_BRUSH,
        SDK_NET_KEY_LIGHT,
        SDK_NET_KEY_SPRESET,
        SDK_NET_KEY_GPRESET,
        SDK_NET_KEY_DPRESET,
        SDK_NET_KEY_PATTERN,
        SDK_NET_KEY_AUTOSCAN,
        SDK_NET_KEY_AUTOTOUR,
        SDK_NET_KEY_AUTOPAN,
    }

}
