/*
 * Motion and extended command codes numbered 0 to 35 with no gaps. Directions take 0 to 7, zoom,
 * focus and iris take 8 to 13, and extended commands start at 14.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum PTZ_ControlType
    {
        TILT_UP = 0,
        TILT_DOWN = 1,
        PAN_LEFT = 2,
        PAN_RIGHT = 3,
        PAN_LEFTTOP = 4,
        PAN_LEFTDOWN = 5,
        PAN_RIGTHTOP = 6,
        PAN_RIGTHDOWN = 7,
        ZOOM_OUT_1 = 8,
        ZOOM_IN_1 = 9,
        FOCUS_FAR = 10,
        FOCUS_NEAR = 11,
        IRIS_OPEN = 12,
        IRIS_CLOSE = 13,
        EXTPTZ_OPERATION_ALARM = 14,
        EXTPTZ_LAMP_ON = 15,
        EXTPTZ_LAMP_OFF = 16,
        EXTPTZ_POINT_SET_CONTROL = 17,
        EXTPTZ_POINT_DEL_CONTROL = 18,
        EXTPTZ_POINT_MOVE_CONTROL = 19,
        EXTPTZ_STARTPANCRUISE = 20,
        EXTPTZ_STOPPANCRUISE = 21,
        EXTPTZ_SETLEFTBORDER = 22,
        EXTPTZ_SETRIGHTBORDER = 23,
        EXTPTZ_STARTLINESCAN = 24,
        EXTPTZ_CLOSELINESCAN = 25,
        EXTPTZ_ADDTOLOOP = 26,
        EXTPTZ_DELFROMLOOP = 27,
        EXTPTZ_POINT_LOOP_CONTROL = 28,
        EXTPTZ_POINT_STOP_LOOP_CONTROL = 29,
        EXTPTZ_CLOSELOOP = 30,
        EXTPTZ_FASTGOTO = 31,
        EXTPTZ_AUXIOPEN = 32,
        EXTPTZ_OPERATION_MENU = 33,
        EXTPTZ_REVERSECOMM = 34,
        EXTPTZ_OPERATION_RESET = 35,
        /// <summary>
        /// At 36, this equals the number of commands above it, so it can size tables or reject
        /// out-of-range codes.
        /// </summary>
        EXTPTZ_TOTAL = 36,
    }
}
