namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 接入协议
    /// </summary>
    public enum DH_DEVICE_PROTOCOL
    {
        /// <summary>
        /// These numbers reach native code as 32-bit ints inside DH_REMOTE_DEVICE, so never
        /// renumber them. 0–4 and 100 onward are separate ranges, with nothing named in between.
        /// </summary>
        DH_PROTOCOL_PRIVATE2 = 0,
        DH_PROTOCOL_PRIVATE3 = 1,
        DH_PROTOCOL_ONVIF = 2,
        DH_PROTOCOL_VNC = 3,
        DH_PROTOCOL_TS = 4,
        /// <summary>
        /// DH_PROTOCOL_PRIVATE and DH_PROTOCOL_MELNONEX2 are both 100. ToString() on 100 may return
        /// either name, so compare values, not names.
        /// </summary>
        DH_PROTOCOL_PRIVATE = 100,
        DH_PROTOCOL_MELNONEX2 = 100,
        DH_PROTOCOL_AEBELL = 101,
        DH_PROTOCOL_PANASONIC = 102,
        DH_PROTOCOL_SONY = 103,
        DH_PROTOCOL_DYNACOLOR = 104,
        DH_PROTOCOL_TCWS = 105,
        DH_PROTOCOL_SAMSUNG = 106,
        DH_PROTOCOL_YOKO = 107,
        DH_PROTOCOL_AXIS = 108,
        DH_PROTOCOL_SANYO = 109,
        DH_PROTOCOL_BOSH = 110,
        DH_PROTOCOL_PECLO = 111,
        DH_PROTOCOL_PROVIDEO = 112,
        DH_PROTOCOL_ACTI = 113,
        DH_PROTOCOL_VIVOTEK = 114,
        DH_PROTOCOL_ARECONT = 115,
        /// <summary>
        /// DH_PROTOCOL_ACTI的特殊定制
        /// </summary>
        DH_PROTOCOL_PRIVATEEH = 116,
        DH_PROTOCOL_IMATEK = 117,
        DH_PROTOCOL_SHANY = 118,
        DH_PROTOCOL_VIDEOTREC = 119,
        DH_PROTOCOL_URA = 120,
        DH_PROTOCOL_BITICINO = 121,
        /// <summary>
        /// Onvif通信协议
        /// </summary>
        DH_PROTOCOL_ONVIF2 = 122,
        /// <summary>
        /// SHEPHERD_35951 中国科学院信号机定制协议
        /// </summary>
        DH_PROTOCOL_SHEPHERD = 123,
        DH_PROTOCOL_YAAN = 124,
        DH_PROTOCOL_AIRPOINT = 125,
        DH_PROTOCOL_TYCO = 126,
        DH_PROTOCOL_XUNMEI = 127,
        /// <summary>
        /// 海康威视
        /// </summary>
        DH_PROTOCOL_HIKVISION = 128,
        /// <summary>
        /// 韩国LG 
        /// </summary>
        DH_PROTOCOL_LG = 129,
        DH_PROTOCOL_AOQIMAN = 130,
        DH_PROTOCOL_BAOKANG = 131,
        DH_PROTOCOL_WATCHNET = 132,
        DH_PROTOCOL_XVISION = 133,
        /// <summary>
        /// 日本富士通
        /// </summary>
        DH_PROTOCOL_FUSITSU = 134,
        /// <summary>
        /// 日本佳能
        /// </summary>
        DH_PROTOCOL_CANON = 135,
        /// <summary>
        /// 美国GE
        /// </summary>
        DH_PROTOCOL_GE = 136,
        /// <summary>
        /// 德国巴斯勒
        /// </summary>
        DH_PROTOCOL_Basler = 137,
        DH_PROTOCOL_Patro = 138,
        /// <summary>
        /// PSTN 
        /// </summary>
        DH_PROTOCOL_CPKNC = 139,
        DH_PROTOCOL_CPRNC = 140,
        DH_PROTOCOL_CPUNC = 141,
        DH_PROTOCOL_CPPLUS = 142,
        DH_PROTOCOL_XunmeiS = 143,
        DH_PROTOCOL_GDDW = 144,
        DH_PROTOCOL_PSIA = 145,
        DH_PROTOCOL_GB2818 = 146,
        DH_PROTOCOL_GDYX = 147,
        /// <summary>
        /// This is the highest named value. A cast from a device int is not checked, so values
        /// above 148 arrive unnamed.
        /// </summary>
        DH_PROTOCOL_OTHER = 148,
    }
}
