/*
 * Resolution presets, each a dictionary from a video-standard key ("PAL", "NTSC", or the empty key
 * for a single size) to a width and height. Two static registries index the presets by display
 * name and by number. GetResolution and GetPixelCount resolve a standard to a size by falling back
 * to the empty key. GetByResolution reverse-maps a size to a preset and registers a new one in
 * both registries when none matches. That makes the registries shared, growing state for the whole
 * process.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValvoTec.Model.DeviceSettings.Enums
{
    // 主码流的视频分辨率（画质大小）
    // D1         704×576(PAL)    704×480(NTSC)
    // HD1        352×576(PAL)    352×480(NTSC)
    // BCIF       704×288(PAL)    704×240(NTSC)
    // CIF        352×288(PAL)    352×240(NTSC)
    // QCIF       176×144(PAL)    176×120(NTSC)
    public class ImageSizeType : Dictionary<string, Tuple<int, int>>
    {
        /// <summary>
        /// Reverse lookup by reference: it finds the registry key whose value is this exact
        /// instance.
        /// </summary>
        public string Name
        {
            get
            {
                foreach (var kv in resolutionNameMap)
                {
                    if (kv.Value == this)
                    {
                        return kv.Key;
                    }
                }

                // Unregistered types are named from their first size. Example: 1280 by 960 gives
                // "1280x960"; an empty type gives "".
                Tuple<int, int> temp = Values.FirstOrDefault();
                if (temp != null)
                {
                    return temp.Item1 + "x" + temp.Item2;
                }

                return "";
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the registry key, for example "BCIF" or "720P". Returns
        /// null when unknown.
        /// </summary>
        public static ImageSizeType GetByName(string name)
        {
            ImageSizeType temp;
            if (resolutionNameMap.TryGetValue(name, out temp))
            {
                return temp;
            }
            return null;
        }

        /// <summary>
        /// Tuple equality compares values, so each preset's size for the given standard is compared
        /// to the requested size. Example: 1280x960 with "PAL" matches nothing, so a new type is
        /// named "1280x960" and gets number 30 (29+1) with the initial table. A second call for
        /// 1280x960 finds that registered type through its empty-key fallback, so nothing is added
        /// twice.
        /// </summary>
        public static ImageSizeType GetByResolution(int width, int height, string videoStandard)
        {
            var temp = new Tuple<int, int>(width, height);
            foreach (var imageSizeType in resolutionNameMap.Values)
            {
                if (temp.Equals(imageSizeType.GetResolution(videoStandard)))
                {
                    return imageSizeType;
                }
            }

            var type = new ImageSizeType() { { "", temp } };
            resolutionNameMap.Add(type.Name, type);
            // The new number is the last key in the dictionary's enumeration order plus one.
            resolutionNumberMap.Add(resolutionNumberMap.Last().Key + 1, type);
            return type;
        }

        /// <summary>
        /// Numbers 0 to 29 are built in, and GetByResolution may add higher numbers. Returns null
        /// for any other number.
        /// </summary>
        public static ImageSizeType GetByNumber(int number)
        {
            ImageSizeType temp;
            if (resolutionNumberMap.TryGetValue(number, out temp))
            {
                return temp;
            }
            return null;
        }

        /// <summary>
        /// Starts at 30 and grows with each type GetByResolution registers.
        /// </summary>
        public static int ResolutionNumberMapCount
        {
            get
            {
                return resolutionNumberMap.Count;
            }
        }

        //分类默认为pal
        public static string GetVideoStandardByResolution(int width, int height)
        {
            var temp = new Tuple<int, int>(width, height);
            foreach (var imageSizeType in resolutionNameMap.Values)
            {
                foreach (var kv in imageSizeType)
                {
                    if (temp.Equals(kv.Value))
                    {
                        return kv.Key;
                    }
                }
            }
            return "PAL";
        }

        /// <summary>
        /// Static field initializers run in textual order, so these presets must stay above the two
        /// registries. Otherwise the registries would hold nulls.
        /// </summary>
        public static readonly ImageSizeType D1 = new ImageSizeType() { { "PAL", new Tuple<int, int>(704, 576) }, { "NTSC", new Tuple<int, int>(704, 480) } };
        public static readonly ImageSizeType HD1 = new ImageSizeType() { { "PAL", new Tuple<int, int>(352, 576) }, { "NTSC", new Tuple<int, int>(352, 480) } };
        public static readonly ImageSizeType _2CIF = new ImageSizeType() { { "PAL", new Tuple<int, int>(704, 288) }, { "NTSC", new Tuple<int, int>(704, 240) } };
        public static readonly ImageSizeType CIF = new ImageSizeType() { { "PAL", new Tuple<int, int>(352, 288) }, { "NTSC", new Tuple<int, int>(352, 240) } };
        public static readonly ImageSizeType QCIF = new ImageSizeType() { { "PAL", new Tuple<int, int>(176, 144) }, { "NTSC", new Tuple<int, int>(176, 120) } };
        /// <summary>
        /// Single-size presets use only the empty key, so GetResolution and GetPixelCount return
        /// that size for any video standard.
        /// </summary>
        public static readonly ImageSizeType VGA = new ImageSizeType() { { "", new Tuple<int, int>(640, 480) } };
        public static readonly ImageSizeType QVGA = new ImageSizeType() { { "", new Tuple<int, int>(320, 240) } };
        public static readonly ImageSizeType SVCD = new ImageSizeType() { { "", new Tuple<int, int>(480, 480) } };
        public static readonly ImageSizeType QQVGA = new ImageSizeType() { { "", new Tuple<int, int>(160, 128) } };
        public static readonly ImageSizeType SVGA = new ImageSizeType() { { "", new Tuple<int, int>(800, 592) } };
        public static readonly ImageSizeType XVGA = new ImageSizeType() { { "", new Tuple<int, int>(1024, 768) } };
        public static readonly ImageSizeType WXGA = new ImageSizeType() { { "", new Tuple<int, int>(1280, 800) } };
        public static readonly ImageSizeType SXGA = new ImageSizeType() { { "", new Tuple<int, int>(1280, 1024) } };
        public static readonly ImageSizeType WSXGA = new ImageSizeType() { { "", new Tuple<int, int>(1600, 1024) } };
        public static readonly ImageSizeType UXGA = new ImageSizeType() { { "", new Tuple<int, int>(1600, 1200) } };
        public static readonly ImageSizeType WUXGA = new ImageSizeType() { { "", new Tuple<int, int>(1920, 1200) } };
        public static readonly ImageSizeType LTF = new ImageSizeType() { { "", new Tuple<int, int>(240, 192) } };
        public static readonly ImageSizeType _720 = new ImageSizeType() { { "", new Tuple<int, int>(1280, 720) } };
        public static readonly ImageSizeType _1080 = new ImageSizeType() { { "", new Tuple<int, int>(1920, 1080) } };
        public static readonly ImageSizeType _2M = new ImageSizeType() { { "", new Tuple<int, int>(1872, 1408) } };
        public static readonly ImageSizeType _5M = new ImageSizeType() { { "", new Tuple<int, int>(3744, 1408) } };
        public static readonly ImageSizeType _3M = new ImageSizeType() { { "", new Tuple<int, int>(2048, 1536) } };
        public static readonly ImageSizeType _5_0M = new ImageSizeType() { { "", new Tuple<int, int>(2432, 2050) } };
        public static readonly ImageSizeType _1_2M = new ImageSizeType() { { "", new Tuple<int, int>(1216, 1024) } };
        public static readonly ImageSizeType _8M = new ImageSizeType() { { "", new Tuple<int, int>(3296, 2472) } };
        public static readonly ImageSizeType _960H = new ImageSizeType() { { "PAL", new Tuple<int, int>(960, 576) }, { "NTSC", new Tuple<int, int>(960, 480) } };
        public static readonly ImageSizeType NHD = new ImageSizeType() { { "", new Tuple<int, int>(640, 360) } };
        public static readonly ImageSizeType QNHD = new ImageSizeType() { { "", new Tuple<int, int>(320, 180) } };
        public static readonly ImageSizeType QQNHD = new ImageSizeType() { { "", new Tuple<int, int>(160, 90) } };
        public static readonly ImageSizeType SVGA1 = new ImageSizeType() { { "", new Tuple<int, int>(800, 600) } };

        /// <summary>
        /// The display name need not match the field name: "BCIF" maps to _2CIF.
        /// </summary>
        static Dictionary<string, ImageSizeType> resolutionNameMap = new Dictionary<string, ImageSizeType>()
        {
            { "D1", D1 },
            { "HD1", HD1 },
            { "BCIF", _2CIF },
            { "CIF", CIF },
            { "QCIF", QCIF },
            { "VGA", VGA },
            { "QVGA", QVGA },
            { "SVCD", SVCD },
            { "QQVGA", QQVGA },
            { "SVGA", SVGA },
            { "XVGA", XVGA },
            { "WXGA", WXGA },
            { "SXGA", SXGA },
            { "WSXGA", WSXGA },
            { "UXGA", UXGA },
            { "WUXGA", WUXGA },
            { "LTF", LTF },
            { "720P", _720 },
            { "1080P", _1080 },
            { "2M", _2M },
            { "5M", _5M },
            { "3M", _3M },
            { "5.0M", _5_0M },
            { "1.2M", _1_2M },
            { "8M", _8M },
            { "960H", _960H },
            { "NHD", NHD },
            { "QNHD", QNHD },
            { "QQNHD", QQNHD },
            { "SVGA1", SVGA1 }
        };
        /// <summary>
        /// Numbers follow the same order as the name registry.
        /// </summary>
        static Dictionary<int, ImageSizeType> resolutionNumberMap = new Dictionary<int, ImageSizeType>()
        {
            { 0, D1 },
            { 1, HD1 },
            { 2, _2CIF },
            { 3, CIF },
            { 4, QCIF },
            { 5, VGA },
            { 6, QVGA },
            { 7, SVCD },
            { 8, QQVGA },
            { 9, SVGA },
            { 10, XVGA },
            { 11, WXGA },
            { 12, SXGA },
            { 13, WSXGA },
            { 14, UXGA },
            { 15, WUXGA },
            { 16, LTF },
            { 17, _720 },
            { 18, _1080 },
            { 19, _2M },
            { 20, _5M },
            { 21, _3M },
            { 22, _5_0M },
            { 23, _1_2M },
            { 24, _8M },
            { 25, _960H },
            { 26, NHD },
            { 27, QNHD },
            { 28, QQNHD },
            { 29, SVGA1 }
        };

        /// <summary>
        /// The standard is upper-cased first, so "pal" finds "PAL". If that key is absent, the
        /// empty key is tried, and (0,0) is returned when neither exists. Example: D1 with "SECAM"
        /// gives (0,0).
        /// </summary>
        public Tuple<int, int> GetResolution(string videoStandard)
        {
            Tuple<int, int> temp;
            if (TryGetValue(videoStandard.ToUpper(), out temp))
            {
                return temp;
            }
            else if (TryGetValue("", out temp))
            {
                return temp;
            }
            else
            {
                return new Tuple<int, int>(0, 0);
            }
        }

        /// <summary>
        /// Uses the same lookup order as GetResolution. Example: D1 with the default "PAL" gives
        /// 704×576 = 405504, and _1080 gives 2073600 for any standard.
        /// </summary>
        public int GetPixelCount(string videoStandard = "PAL")
        {
            Tuple<int, int> temp;
            if (TryGetValue(videoStandard.ToUpper(), out temp))
            {
                return temp.Item1 * temp.Item2;
            }
            else if (TryGetValue("", out temp))
            {
                return temp.Item1 * temp.Item2;
            }
            else
            {
                return 0;
            }
        }
    }
}
