using System;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 扩展云台控制类型
    /// </summary>
    public enum DH_EXTPTZ_ControlType : Int32
    {
        /// <summary>
        /// Each value is the command code itself. Codes start at 0x20 and have gaps, so never
        /// renumber them or fill the gaps in.
        /// </summary>
        DH_EXTPTZ_LEFTTOP = 0x20,//左上
        DH_EXTPTZ_RIGHTTOP = 0x21,//右上
        DH_EXTPTZ_LEFTDOWN = 0x22,//左下
        DH_EXTPTZ_RIGHTDOWN = 0x23,//右下
        DH_EXTPTZ_ADDTOLOOP = 0x24, /// 加预置点到巡航
        DH_EXTPTZ_DELFROMLOOP = 0x25,///删除巡航中预置点
        DH_EXTPTZ_CLOSELOOP = 0x26,//清除巡航
        DH_EXTPTZ_STARTPANCRUISE = 0x27, //开始水平巡航
        DH_EXTPTZ_STOPPANCRUISE = 0x28, //停止水平巡航
        DH_EXTPTZ_SETLEFTBORDER = 0x29, //设置水平巡航左边界
        DH_EXTPTZ_SETRIGHTBORDER = 0x2a,//设置水平巡航右边界
        DH_EXTPTZ_STARTLINESCAN = 0x2b,//开始线扫
        DH_EXTPTZ_CLOSELINESCAN = 0x2c,//停止线扫
        DH_EXTPTZ_SETMODESTART = 0x2d,//设置某模式开始
        DH_EXTPTZ_SETMODESTOP = 0x2e,//设置某模式结束
        DH_EXTPTZ_RUNMODE = 0x2f,//运行模式
        DH_EXTPTZ_STOPMODE = 0x30,//停止模式
        DH_EXTPTZ_DELETEMODE = 0x31,//删除某模式
        DH_EXTPTZ_REVERSECOMM = 0x32,//翻转命令
        DH_EXTPTZ_FASTGOTO = 0x33,  //快速定位，参数为P和T坐标 按鼠标跟踪速度
        DH_EXTPTZ_AUXIOPEN = 0x34,//辅助开关打开
        DH_EXTPTZ_AUXICLOSE = 0x35,//辅助开关关闭
        DH_EXTPTZ_OPENMENU = 0x36,//打开球机菜单 快速定位速度
        DH_EXTPTZ_CLOSEMENU = 0x37,//关闭球机菜单
        DH_EXTPTZ_MENUOK = 0x38,//菜单确认
        DH_EXTPTZ_MENUCANCEL = 0x39,//菜单取消
        DH_EXTPTZ_MENUUP = 0x3a, //菜单上移 MIN128
        DH_EXTPTZ_MENUDOWN = 0x3b, //菜单下移 MIN128
        DH_EXTPTZ_MENULEFT = 0x3c, //菜单左移 MIN128
        DH_EXTPTZ_MENURIGHT = 0x3d, //菜单右移 MIN128
        /// <summary>
        /// 0x3e and 0x3f have no member. From here on, commands take params whose ranges are given
        /// per member.
        /// </summary>
        DH_EXTPTZ_ALARMHANDLE = 0x40,//报警联动 param1(0-70)预置点
        DH_EXTPTZ_MATRIXSWITCH = 0x41,//矩阵切换 param1(0-255)视频通道号,param2(1-32)监视器号 param3（0-3 mode）
                                                                     //主调用预置点，云台转到预置点位时需要输出到指定通道，param1：通道号（从0开始，－1 表示关闭）param2：预置点号
        DH_EXTPTZ_LIGHTCONTROL = 0x42,//灯光控制 param1(0-255)视频通道号,param2(0-1)灯光设置,param3(0-255)控制模式 ，lamp control :param1=changenel, param2=lamp status, param3=light control mode,could usemacro define in HW797
        DH_EXTPTZ_EXACTGOTO = 0x43, //精确定位
        DH_EXTPTZ_RESETZERO = 0x44,//云镜复位
        DH_EXTPTZ_MOVE_ABSOLUTELY = 0x45,//云镜转动到指定位置,云台绝对移动的控制命令 , nPTZPan param1-水平方向， nPTZTilt param2-垂直方向
        DH_EXTPTZ_MOVE_CONTINUOUSLY = 0x46,//云镜持续转动, nPTZPan param1-水平方向， nPTZTilt param2-垂直方向
        /// <summary>
        /// Param3 packs zoom into one int, with the integer part in bits 0–15 and the fraction in
        /// bits 16–31. A whole zoom of 3 with no fraction is 0x00000003.
        /// </summary>
        DH_EXTPTZ_GOTOPRESET = 0x47,//转动预置点, nPTZParam1:0-水平方向， 云台水平运动速率; nPTZParam2:0-垂直方向， 云台垂直运动速率; nPTZParam3:0-倍率， Bit0~Bit15：倍数整数部分， 用整数部分高位 Bit16~Bit31：倍数小数部分， 用小数部分高位; nPTZParam4:0-预置点号
        DH_EXTPTZ_SET_VIEW_RANGE = 0x49,//设置视角范围
        DH_EXTPTZ_FOCUS_ABSOLUTELY = 0x4a,//绝对焦距定位命令, nPTZPan param1-水平坐标， nPTZTilt param2-垂直坐标
        DH_EXTPTZ_HORSECTORSCAN = 0x4B,////水平方位角局部扇形扫描
        DH_EXTPTZ_VERSECTORSCAN = 0x4C,//垂直角度局部扇形扫描
        DH_EXTPTZ_SET_ABS_ZOOMFOCUS = 0x4D,//ZOOM/FOCUS绝对坐标
        DH_EXTPTZ_SET_FISHEYE_EPTZ = 0x4E, // 设置鱼眼EPTZ
        DH_EXTPTZ_SET_TRACK_START = 0x4F,  // 开启目标跟踪
        DH_EXTPTZ_SET_TRACK_STOP = 0x50, // 停止目标跟踪
        DH_EXTPTZ_RESTART = 0x51,  // 重启球机
        DH_EXTPTZ_INTELLI_TRACKMOVE = 0x52, // 目标跟踪视野移动
        DH_EXTPTZ_SET_FOCUS_REGION = 0x53,  //设置聚焦区域
        DH_EXTPTZ_PAUSELINESCAN = 0x54,//暂停线扫
        /// <summary>
        /// 0x55 through 0x6f are unused. The 0x70–0x7f group passes speed 1–8 in param1 for
        /// horizontal movement and in param2 for vertical, and keeps zoom param3 at 0.
        /// </summary>
        DH_EXTPTZ_UP_TELE = 0x70, //镜头上移动（以长焦方向移动） nPTZPan param1=0,nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_DOWN_TELE = 0x71, //镜头下移动（以长焦方向移动） nPTZPan param1=0,nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_LEFT_TELE = 0x72, //镜头左移动（以长焦方向移动） nPTZPan param1=速度(1~8),nPTZTilt param2=0,nPTZZoom param3=0
        DH_EXTPTZ_RIGHT_TELE = 0x73, //镜头右移动（以长焦方向移动） nPTZPan param1=速度(1~8),nPTZTilt param2=0,nPTZZoom param3=0
        DH_EXTPTZ_LEFTUP_TELE = 0x74, //镜头左上移动（长焦） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_LEFTDOWN_TELE = 0x75, //镜头左下移动（长焦） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_TIGHTUP_TELE = 0x76, //镜头右上移动（长焦） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_RIGHTDOWN_TELE = 0x77, //镜头右下移动（长焦） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_UP_WIDE = 0x78, //镜头上移动（以短距离方向移动） nPTZPan param1=0,nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_DOWN_WIDE = 0x79, //镜头下移动（以短距离方向移动） nPTZPan param1=0,nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_LEFT_WIDE = 0x7a, //镜头左移动（以短距离方向移动） nPTZPan param1=速度(1~8),nPTZTilt param2=0,nPTZZoom param3=0
        DH_EXTPTZ_RIGHT_WIDE = 0x7b, //镜头右移动（以短距离方向移动） nPTZPan param1=速度(1~8),nPTZTilt param2=0,nPTZZoom param3=0
        DH_EXTPTZ_LEFTUP_WIDE = 0x7c, //镜头左上移动（短距离） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_LEFTDOWN_WIDE = 0x7d, //镜头左下移动（短距离） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_TIGHTUP_WIDE = 0x7e, //镜头右上移动（短距离） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        DH_EXTPTZ_RIGHTDOWN_WIDE = 0x7f, //镜头右下移动（短距离） nPTZPan param1=速度(1~8),nPTZTilt param2=速度(1~8),nPTZZoom param3=0
        /// <summary>
        /// Unlike GOTOPRESET, param1 here is the preset number and param2 is the video channel.
        /// </summary>
        DH_EXTPTZ_GOTOPRESETSNAP = 0x80,//转动预置点并抓图, nPTZParam1-预置点号, nPARAM2-视频通道号, nPARAM3-图片标题
        DH_EXTPTZ_DIRECTIONCALIBRATION = 0x82,// 方向校准
        DH_EXTPTZ_SINGLEDIRECTIONCALIBRATION = 0x83,// 单步方向校准
        /// <summary>
        /// This marks the end of the range, not a command. Codes below it are not all defined, for
        /// example 0x48 and 0x81.
        /// </summary>
        DH_EXTPTZ_TOTAL = 0x84,  // 总计控制类型数
    }
}
