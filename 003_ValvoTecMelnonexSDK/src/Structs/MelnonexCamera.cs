/*
 * Declares structs for exchanging data with a native camera SDK, plus helpers that turn raw fields
 * into text. DHDEV_SYSTEM_ATTR_CFG uses sequential layout with 8-byte packing, so its field order,
 * types and fixed array sizes must match the native layout exactly. Reordering or resizing any
 * field shifts every later offset. Its two helpers read the serial-number bytes as a
 * zero-terminated string and map the device-type byte to a fixed English label. OPERATION_INFO
 * holds an error code and message as text and substitutes them into a caller-supplied pattern.
 */
using System;
using System.Runtime.InteropServices;
using NLog;
using ValvoTec.MelnonexSDK.Structs;
using Formatting = Newtonsoft.Json.Formatting;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 系统属性结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct DHDEV_SYSTEM_ATTR_CFG
    {
        /// <summary>
        /// DWORD->unsigned int
        /// </summary>
        public uint dwSize;

        /// <summary>
        /// NET_VERSION_INFO->NET_VERSION_INFO
        /// </summary>
        public NET_VERSION_INFO stVersion;

        /// <summary>
        /// NET_DSP_ENCODECAP->NET_DSP_ENCODECAP
        /// </summary>
        public NET_DSP_ENCODECAP stDspEncodeCap;

        /// <summary>
        /// BYTE[48]
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] szDevSerialNo;

        /// <summary>
        /// BYTE
        /// </summary>
        public byte byDevType;

        /// <summary>
        /// BYTE[32]
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szDevType;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byVideoCaptureNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byAudioCaptureNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byTalkInChanNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byTalkOutChanNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byDecodeChanNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byAlarmInNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byAlarmOutNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byNetIONum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byUsbIONum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byIdeIONum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byComIONum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byLPTIONum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byVgaIONum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byIdeControlNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byIdeControlType;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byCapability;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byMatrixOutNum;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byOverWrite;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byRecordLen;

        /// <summary>
        /// BYTE->unsigned char
        /// </summary>
        public byte byDSTEnable;

        /// <summary>
        /// WORD->unsigned short
        /// </summary>
        public ushort wDevNo;

        /// <summary>
        /// BYTE
        /// </summary>
        public byte byVideoStandard;

        /// <summary>
        /// BYTE
        /// </summary>
        public byte byDateFormat;

        /// <summary>
        /// BYTE
        /// </summary>
        public byte byDateSprtr;

        /// <summary>
        /// BYTE
        /// </summary>
        public byte byTimeFmt;

        /// <summary>
        /// BYTE
        /// </summary>
        public byte byLanguage;
        /// <summary>
        /// 获取设备序列号
        /// </summary>
        /// <returns></returns>
        public string DevSerialNo()
        {
            // Appends each byte as a character, stopping at the first zero byte, which gives the
            // serial text. The array is set by marshalling,
            // and on a default struct it is null, so the loop throws NullReferenceException.
            var serialNo = "";
            foreach (var r in szDevSerialNo)
            {
                // The zero byte ends the text as in a C string, so any bytes after it are ignored;
                // if none of the 48 bytes is zero, all of them are used. Example: bytes 65, 66, 0,
                // 67 give "AB".
                if (r == 0) break;
                // Each byte is cast straight to the char with the same code (0 to 255) rather than
                // decoded, so a multi-byte UTF-8 sequence comes out as several separate
                // characters.
                serialNo += (char)r;
            }
            // Returns an empty string when the first byte is zero.
            return serialNo;
        }

        /// <summary>
        /// 获取设备类型
        /// </summary>
        /// <returns></returns>
        public string DevType()
        {
            // Stays empty for any code that has no case below, so codes 46 to 255 return "" rather
            // than throwing.
            var devTypeStr = "";
            // Formatting the byte and parsing it back gives the same number as casting it to int,
            // always in the range 0 to 255, so the parse cannot fail.
            switch (int.Parse(byDevType.ToString()))
            {
                // Codes 1 through 45 each map to one fixed label, and code 0 is handled near the
                // end; the order of the cases does not affect which one matches.
                case 1:
                    devTypeStr = "Non Real-Time MACE";
                    break;
                case 2:
                    devTypeStr = "Non Real-Time";
                    break;
                case 3:
                    devTypeStr = "Network Video Server";
                    break;
                case 4:
                    devTypeStr = "MPEG1 Two Channel Recoder";
                    break;
                case 5:
                    devTypeStr = "MPEG1 Eight Channel Recoder";
                    break;
                case 6:
                    devTypeStr = "MPEG4 Eight Channel Recoder";
                    break;
                case 7:
                    devTypeStr = "MPEG4 Sixteen Channel Recoder";
                    break;
                case 8:
                    devTypeStr = "MPEG4 Shixin 16 Channel Recorder";
                    break;
                case 9:
                    devTypeStr = "MPEG4 Shitong Recoder";
                    break;
                case 10:
                    devTypeStr = "MPEG4 Shihao Recoder";
                    break;
                case 11:
                    devTypeStr = "MPEG4 Shitong 2th Generation Enhanced Recorder";
                    break;
                case 12:
                    devTypeStr = "MPEG4 Network Video Server II Generation";
                    break;
                case 13:
                    devTypeStr = "New Standard Configuration Protocal";
                    break;
                case 14:
                    devTypeStr = "DDNS Server";
                    break;
                case 15:
                    devTypeStr = "ATM";
                    break;
                case 16:
                    devTypeStr = "The 2nd Non Real-Time NB DVR";
                    break;
                case 17:
                    devTypeStr = "LN Series DVR";
                    break;
                case 18:
                    devTypeStr = "BAV Series DVR";
                    break;
                case 19:
                    devTypeStr = "SDIP Series DVR";
                    break;
                case 20:
                    devTypeStr = "IPC Series DVR";
                    break;
                case 21:
                    devTypeStr = "NVS B Series";
                    break;
                case 22:
                    devTypeStr = "NVS H Series";
                    break;
                case 23:
                    devTypeStr = "NVS S Series";
                    break;
                case 24:
                    devTypeStr = "NVS E Series";
                    break;
                case 25:
                    devTypeStr = "Search Device Type from QueryDevState. By String Format.";
                    break;
                case 26:
                    devTypeStr = "Decoder";
                    break;
                case 27:
                    devTypeStr = "N5";
                    break;
                case 28:
                    devTypeStr = "Hybrid DVR";
                    break;
                case 29:
                    devTypeStr = "SVR Series";
                    break;
                case 30:
                    devTypeStr = "SVR-BS";
                    break;
                case 31:
                    devTypeStr = "NVR Series";
                    break;
                case 32:
                    devTypeStr = "N51";
                    break;
                case 33:
                    devTypeStr = "ITSE Intelligent Analysis Box";
                    break;
                case 34:
                    devTypeStr = "ITS Camera";
                    break;
                case 35:
                    devTypeStr = "Radar Speed Measuring Device";
                    break;
                case 36:
                    devTypeStr = "PVR";
                    break;
                case 37:
                    devTypeStr = "IVS (Intelligent Video Server Series)";
                    break;
                case 38:
                    devTypeStr = "General Intelligent Video Detect Server";
                    break;
                case 39:
                    devTypeStr = "Facial Recognition Server";
                    break;
                case 40:
                    devTypeStr = "Video Quality Analysis Server";
                    break;
                case 41:
                    devTypeStr = "Matrix";
                    break;
                case 42:
                    devTypeStr = "N52";
                    break;
                case 43:
                    devTypeStr = "N56";
                    break;
                case 44:
                    devTypeStr = "ESS";
                    break;
                case 45:
                    devTypeStr = "People Counting Server";
                    break;
                // Code 0 gives "None", which differs from unlisted codes; those return an empty
                // string.
                case 0:
                    devTypeStr = "None";
                    break;
                // Unlisted codes fall here and keep the empty string set at the start.
                default:
                    break;
            }
            return devTypeStr;
        }
}

/// <summary>
/// Operation Info
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct OPERATION_INFO
{
    /// <summary>
    /// Text that replaces the ERRCODE placeholder in ToString(string).
    /// </summary>
    public string errCode;

    /// <summary>
    /// Text that replaces the ERRMSG placeholder in ToString(string).
    /// </summary>
    public string errMessage;
    /// <summary>
    /// ToString method，Overloading the method of the base class Object.
    /// </summary>
    /// <param name="FormatStyle">Format Style</param>
    /// <returns>error code and description</returns>
    public string ToString(string FormatStyle)
    {
        // A null FormatStyle throws NullReferenceException on the length check below, so callers
        // must pass a string; an empty string selects the default pattern.
        var formatStr = FormatStyle;
        // Only an empty pattern is replaced; a whitespace-only pattern is used as given and
        // contains no placeholders.
        if (formatStr.Length==0)
            formatStr = "errcode:errmsg!";
        // The pattern is uppercased before replacement, so the placeholders match in any letter
        // case, but all literal text in the pattern also comes out uppercase; the substituted code
        // and message keep their own case. Example: the default "errcode:errmsg!" with errCode "5"
        // and errMessage "Bad login" becomes "ERRCODE:ERRMSG!" and then "5:Bad login!". ERRCODE is
        // replaced first, so if errCode itself contains "ERRMSG", that text is replaced as well.
        // If either field is null, its placeholder is simply removed, because String.Replace
        // treats a null replacement as empty.
        return formatStr.ToUpper().Replace("ERRCODE", errCode).Replace("ERRMSG", errMessage);
    }
}
}
