using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 目标物体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct DH_MSG_OBJECT
    {
        /// <summary>
        /// 物品ID
        /// </summary>
        public int nObjectID;
        /// <summary>
        /// 物品类型(顶层) see OBJECT_TYPE_XXX
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szObjectType;
        /// <summary>
        /// 置信度 取值[0,255]
        /// </summary>
        public int nConfidence;
        /// <summary>
        /// 物体状态 0 静止 1 运动 see OBJECT_ACTION_XXX
        /// </summary>
        public int nAction;
        /// <summary>
        /// 物体外接矩形框
        /// </summary>
        public DH_RECT BoundingBox;
        /// <summary>
        /// 物体动作中心点
        /// </summary>
        public DH_POINT Center;
        /// <summary>
        /// 物体多边形坐标点个数
        /// </summary>
        public int nPolygonNum;
        /// <summary>
        /// 物体多边形坐标点
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public DH_POINT[] Contour;
        /// <summary>
        /// 物体主颜色 RGB
        /// </summary>
        public uint rgbaMainColor;
        /// <summary>
        /// 通用文本信息 see SDK_TEXT_XXX
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szText;
        /// <summary>
        /// 物品子类型 see OBJECT_SUBTYPE_XXX
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szObjectSubType;//使用dhnetsdk时转成UTF-8格式，使用General_EventInterface.dll时将UTF-8格式转成GB2312
        /// <summary>
        /// Pack = 1 adds no gaps, so wSubBrand starts at byte 424 (4+128+4+4+16+4+4+64+4+128+64).
        /// Every reserved and padding field keeps the native offsets and must stay in place. Each
        /// char counts as one byte under CharSet.Ansi.
        /// </summary>
        public ushort wSubBrand;
        /// <summary>
        /// 保留
        /// </summary>
        public byte byReserved1;
        /// <summary>
        /// 图片信息是否可用(当值为0时,表示stPicInfo参数不可用) 默认FALSE
        /// </summary>
        public byte bPicEnble;
        /// <summary>
        /// Inlined at byte 428. Because it contains a pointer, every later field sits 4 bytes
        /// further on in a 64-bit process than in a 32-bit one. Read it only when bPicEnble is
        /// nonzero.
        /// </summary>
        public DH_PIC_INFO stPicInfo;
        /// <summary>
        /// 是否为抓拍帧标志 0-未知 1-非抓拍帧 非0-抓拍帧
        /// </summary>
        public byte bShotFrame;
        /// <summary>
        /// 车身颜色，参考枚举CAR_BODY_COLOR_TYPE
        /// </summary>
        public byte bColor;
        /// <summary>
        /// 保留
        /// </summary>
        public byte byReserved2;
        /// <summary>
        /// 时间信息表示类型
        /// EM_TIME_TYPE.STANDARD 表示标准时间
        /// EM_TIME_TYPE.ACCUMULATE 表示VIID累计时间
        /// </summary>
        public byte byTimeType;
        /// <summary>
        /// 当前时间
        /// </summary>
        public NET_TIME_EX stuCurrentTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        public NET_TIME_EX stuStartTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public NET_TIME_EX stuEndTime;
        /// <summary>
        /// 标定的用户区域(左下角为原点) 能识别出车牌比较准的区域，不代表场景检测区域。
        /// </summary>
        public DH_RECT stuOriginalBoundingBox;
        /// <summary>
        /// 标定的签名区域
        /// </summary>
        public DH_RECT stuSignBoundingBox;
        /// <summary>
        /// 本目标当前sequence
        /// </summary>
        public uint dwCurrentSequence;
        /// <summary>
        /// Vamp本轨迹开始sequence
        /// </summary>
        public uint dwBeginSequence;
        /// <summary>
        /// Vamp本轨迹结束sequence
        /// </summary>
        public uint dwEndSequence;
        /// <summary>
        /// 开始文件偏移量指针
        /// </summary>
        public long nBeginFileOffset;
        /// <summary>
        /// 结束文件偏移量指针
        /// </summary>
        public long nEndFileOffset;
        /// <summary>
        /// 颜色相似度 byColorSimilarity[0] - 车牌颜色及置信度 byColorSimilarity[1] - 车身颜色及置信度值均为[0-100]
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] byColorSimilar;
        /// <summary>
        /// 上半身颜色及相似度值域均为[0-100] byUpperBodyColorSimilar[0] - 上身衣服颜色 RGB值,byUpperBodyColorSimilar[3] - 上身衣服颜色相似度
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] byUpperBodyColorSimilar;
        /// <summary>
        /// 下半身颜色及相似度值域均为[0-100] byLowerBodyColorSimilar[0] - 下身裤子颜色 RGB值,byLowerBodyColorSimilar[3] - 下身裤子颜色相似度
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] byLowerBodyColorSimilar;
        /// <summary>
        /// 人脸/人体的关联的对象ID 如果没有关联取值0
        /// </summary>
        public int nRelativeID;
        /// <summary>
        /// 通用文本信息,转成UTF-8格式
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] szSubText;
        /// <summary>
        /// 车辆品牌年款
        /// </summary>
        public ushort wBrandYear;
        /// <summary>
        /// 保留字段
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] padding;
    }


}
