/*
 * Translates the text and numeric codes used by Melnonex devices into the ValvoTec enums for
 * protocols, serial settings, DDNS servers, alarm outputs, audio and video compression, and H.264
 * profiles, and maps those enums back to text. Each lookup from text first checks a hand-written
 * alias table and then falls back to Enum.TryParse, so the tables only need the spellings that
 * differ from enum member names. Video compressions and H.264 profiles are linked in both
 * directions through ProfileRankCompressionMap. Static fields are initialized in the order they
 * are written, so any field built from another table must stay below that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Configurações de mapeamento para os dispositivos da marca Melnonex
    /// </summary>
    public static class DeviceSettingsMapper
    {
        #region Registros

        //protocolos
        public static readonly Dictionary<string, ProtocolType> ProtocolNameMap = new Dictionary<string, ProtocolType>
        {
            {"AD1641M", ProtocolType.AD1641M},
            {"ADMATRIX", ProtocolType.ADMATRIX},
            {"BANKNOTE", ProtocolType.BANKNOTE},
            {"CATU", ProtocolType.CATU},
            {"DH-SD1", ProtocolType.DHSD1},
            {"EPTZ", ProtocolType.EPTZ},
            {"General", ProtocolType.General},
            {"HAIYU", ProtocolType.HAIYU},
            {"HD_CVI", ProtocolType.HD_CVI},
            {"HY", ProtocolType.HY},
            {"CALLAZO-1", ProtocolType.CALLAZO_1},
            {"Callazo-1", ProtocolType.CALLAZO_1},
            {"CALLAZO-2", ProtocolType.CALLAZO_2},
            {"Callazo-2", ProtocolType.CALLAZO_2},
            {"CALLAZO_1", ProtocolType.CALLAZO_1},
            {"Callazo_1", ProtocolType.CALLAZO_1},
            {"CALLAZO_2", ProtocolType.CALLAZO_2},
            {"Callazo_2", ProtocolType.CALLAZO_2},
            {"LILIN", ProtocolType.LILIN},
            {"Mercer", ProtocolType.MERCER},
            {"Mercer_1", ProtocolType.MERCER_1},
            {"Mercer-1", ProtocolType.MERCER_1},
            {"PANASONIC", ProtocolType.PANASONIC},
            {"PE5051K", ProtocolType.PE5051K},
            {"PELCO-9750", ProtocolType.PELCO_9750},
            {"PELCO_9750", ProtocolType.PELCO_9750},
            {"PELCOASCII", ProtocolType.PELCOASCII},
            {"PELCOD", ProtocolType.PELCOD},
            {"PELCOD-DON", ProtocolType.PELCOD_DON},
            {"PELCOD-S", ProtocolType.PELCOD_S},
            {"PELCOD-S1", ProtocolType.PELCOD_S1},
            {"PELCOD1", ProtocolType.PELCOD1},
            {"PELCOD_DON", ProtocolType.PELCOD_DON},
            {"PELCOD_S", ProtocolType.PELCOD_S},
            {"PELCOD_S1", ProtocolType.PELCOD_S1},
            {"PELCOP", ProtocolType.PELCOP},
            {"PELCOP-A", ProtocolType.PELCOP_A},
            {"PELCOP-HK", ProtocolType.PELCOP_HK},
            {"PelcoP-SD", ProtocolType.PelcoP_SD},
            {"PELCOP1", ProtocolType.PELCOP1},
            {"PELCOP1_A", ProtocolType.PELCOP1_A},
            {"PELCOP1-A", ProtocolType.PELCOP1_A},
            {"PELCOP5", ProtocolType.PELCOP5},
            {"PELCOP_A", ProtocolType.PELCOP_A},
            {"PELCOP_HK", ProtocolType.PELCOP_HK},
            {"PelcoP_SD", ProtocolType.PelcoP_SD},
            {"PHILIPS", ProtocolType.PHILIPS},
            {"PIH_717", ProtocolType.PIH_717},
            {"QT-2XXD", ProtocolType.QT_2XXD},
            {"QT_2XXD", ProtocolType.QT_2XXD},
            {"RM110A", ProtocolType.RM110A},
            {"SAE", ProtocolType.SAE},
            {"SAMSUNG", ProtocolType.SAMSUNG},
            {"SANLI", ProtocolType.SANLI},
            {"SANTACHI", ProtocolType.SANTACHI},
            {"SHARP", ProtocolType.SHARP},
            {"SONY", ProtocolType.SONY},
            {"WV-CS850I", ProtocolType.WV_CS850I},
            {"WV-CS850II", ProtocolType.WV_CS850II},
            {"WV-CS950", ProtocolType.WV_CS950},
            {"WV_CS850I", ProtocolType.WV_CS850I},
            {"WV_CS850II", ProtocolType.WV_CS850II},
            {"WV_CS950", ProtocolType.WV_CS950},
            {"YAAN", ProtocolType.YAAN},
            {"NONE", ProtocolType.NONE},
            {"", ProtocolType.NONE},
            {"Nenhum", ProtocolType.NONE},
        };

        //bits de endereço
        public static readonly Dictionary<string, AddressBitType> AddressBitNameMap = new Dictionary<string, AddressBitType>
        {
            {"5", AddressBitType._5},
            {"6", AddressBitType.SixBits},
            {"7", AddressBitType.SevenBits},
            {"8", AddressBitType.EightBits},
        };

        //stop bits
        public static readonly Dictionary<string, StopbitType> StopbitNameMap = new Dictionary<string, StopbitType>
        {
            {"1", StopbitType._1},
            {"1.5", StopbitType._1_5},
            {"2", StopbitType._2},
        };

        /// <summary>
        /// Velocidades de transmissão dos dados, medidas em bits por segundo.
        /// </summary>
        public static readonly Dictionary<string, TransmissionRateType> TransmissionRateNameMap = new Dictionary<string, TransmissionRateType>
        {
            {"1200", TransmissionRateType.Rate1200},
            {"2400", TransmissionRateType.Rate2400},
            {"4800", TransmissionRateType.Rate4800},
            {"9600", TransmissionRateType.Rate9600},
            {"19200", TransmissionRateType.Rate19200},
            {"38400", TransmissionRateType.Rate38400},
            {"57600", TransmissionRateType.Rate57600},
            {"115200", TransmissionRateType.Rate115200},
        };

        //mapeamento dos tipos de compressão de audio
        private static readonly Dictionary<string, AudioCompressionType> AudioCompressionNameMap = new Dictionary<string, AudioCompressionType>
        {
            {"DEFAULT", AudioCompressionType.Default}, //默认
            {"Default", AudioCompressionType.Default}, //默认
            {"PCM", AudioCompressionType.PCM}, //脉冲编码
            {"G711a", AudioCompressionType.G711a}, //G711a
            {"G.711A", AudioCompressionType.G711a}, //G711a
            {"AMR", AudioCompressionType.AMR}, //AMR
            {"G711u", AudioCompressionType.G711u}, //G711u
            {"G711U", AudioCompressionType.G711u}, //G711u
            {"G.711u", AudioCompressionType.G711u}, //G711u
            {"G.711U", AudioCompressionType.G711u}, //G711u
            {"G771u", AudioCompressionType.G711u}, //G711u
            {"G771U", AudioCompressionType.G711u}, //G711u
            {"G.771u", AudioCompressionType.G711u}, //G711u
            {"G.771U", AudioCompressionType.G711u}, //G711u
            {"G711mu", AudioCompressionType.G711u}, //G711u
            {"G.711Mu", AudioCompressionType.G711u}, //G711u
            {"G726", AudioCompressionType.G726}, //G726
            {"G.726", AudioCompressionType.G726}, //G726
            {"G723_53", AudioCompressionType.G723_53}, //G723_53
            {"G.723_53", AudioCompressionType.G723_53}, //G723_53
            {"G723_63", AudioCompressionType.G723_63}, //G723_63
            {"G.723_63", AudioCompressionType.G723_63}, //G723_63
            {"AAC", AudioCompressionType.AAC}, //AAC
            {"OGG", AudioCompressionType.OGG}, //OGG
            {"G729", AudioCompressionType.G729}, //G729
            {"G.729", AudioCompressionType.G729}, //G729
            {"MPEG2", AudioCompressionType.MPEG2}, //MPEG2
            {"MPEG2_Layer2", AudioCompressionType.MPEG2_Layer2}, //MPEG2_Layer2
            {"G722_1", AudioCompressionType.G7221}, //G722.1
            {"G.722_1", AudioCompressionType.G7221}, //G722.1
            {"ADPCM", AudioCompressionType.ADPCM}, //ADPCM
            {"MP3",AudioCompressionType.MP3}, //MP3
        };

        //mapeamento dos tipos de compressão de vídeo
        private static readonly Dictionary<string, VideoCompressionType> VideoCompressionNameMap = new Dictionary<string, VideoCompressionType>
        {
            {"MPEG4", VideoCompressionType.MPEG4}, //MPEG4
            {"MS-MPEG4", VideoCompressionType.MS_MPEG4}, //微软的MSMPEG4v2编码
            {"MS_MPEG4", VideoCompressionType.MS_MPEG4}, //微软的MSMPEG4v2编码
            {"MPEG2", VideoCompressionType.MPEG2}, //MPEG2
            {"MPEG1", VideoCompressionType.MPEG1}, //MPEG1
            {"H-263", VideoCompressionType.H_263}, //H263
            {"H_263", VideoCompressionType.H_263}, //H263
            {"MJPG", VideoCompressionType.MJPG}, //Motion JPEG
            {"FCC-MPEG4", VideoCompressionType.MPEG4}, //FCC-MPEG4
            {"H.264",VideoCompressionType.H_264}, //H.264
            {"H_264",VideoCompressionType.H_264}, //H.264
            {"H.265",VideoCompressionType.H_265}, //H.265
            {"H_265",VideoCompressionType.H_265}, //H.265
            {"SVAC", VideoCompressionType.SVAC}, //SVAC
        };

        // 支持DDNS服务器类型
        public static readonly Dictionary<string, DdnsServerType> DdnsServerNameMap = new Dictionary<string, DdnsServerType>
        {
            { "NO-IP DDNS", DdnsServerType.NoIP },
            { "Dyndns DDNS", DdnsServerType.Dyndns },
            { "Callazo DDNS", DdnsServerType.Callazo },
            { "Private DDNS", DdnsServerType.Customize },
            
        };

        //alarm type mapping
        public static readonly  Dictionary<string, AlarmOutputType> AlarmTypeNameMap = new Dictionary<string, AlarmOutputType>
        {
            { "NC", AlarmOutputType.NC },
            { "NO", AlarmOutputType.NO },
        };


        //mapeamento dos tipos de compressão de perfil
        public static readonly Dictionary<string, H264ProfileRank> ProfileRankNameMap = new Dictionary<string, H264ProfileRank>
        {
            {"Baseline",H264ProfileRank.PROFILE_BASELINE}, //Baseline
            {"Main",H264ProfileRank.PROFILE_MAIN}, //Main
            {"Extended",H264ProfileRank.PROFILE_EXTENDED}, //Extended
            {"High",H264ProfileRank.PROFILE_HIGH}, //High
            {"",H264ProfileRank.NONE}, //None
            {"None",H264ProfileRank.NONE}, //None
        };

        //mapeamento dos perfis para os tipos de compressão de vídeo
        public static readonly Dictionary< H264ProfileRank, VideoCompressionType> ProfileRankCompressionMap = new Dictionary<H264ProfileRank, VideoCompressionType>
        {
            {H264ProfileRank.PROFILE_BASELINE, VideoCompressionType.H_264B},
            {H264ProfileRank.PROFILE_MAIN, VideoCompressionType.H_264},
            {H264ProfileRank.PROFILE_EXTENDED, VideoCompressionType.H_264E},
            {H264ProfileRank.PROFILE_HIGH, VideoCompressionType.H264_HC},
        };

        /// <summary>
        /// Counts enum names rather than reading the largest value, so the number map below covers
        /// exactly 0 to count-1; any number in that range that the enum does not define falls back
        /// to MPEG4 there.
        /// </summary>
        public static int VideoCompressionNumberMapCount => Enum.GetNames(typeof(VideoCompressionType)).Length;

        // Compression types of the H.264 profiles and of the device's audio codes 1 (ADPCM) and
        // other (AAC), as the encode caps report them.
        public static readonly VideoCompressionType VideoCompressionBaseline = ProfileRankCompressionMap[H264ProfileRank.PROFILE_BASELINE];
        /// <summary>
        /// Both of these resolve through ProfileRankCompressionMap, so they must stay below that
        /// map: if moved above it, the map would still be null when read and the static constructor
        /// would throw.
        /// </summary>
        public static readonly VideoCompressionType VideoCompressionMain = ProfileRankCompressionMap[H264ProfileRank.PROFILE_MAIN];
        public static readonly VideoCompressionType VideoCompressionHigh = ProfileRankCompressionMap[H264ProfileRank.PROFILE_HIGH];
        /// <summary>
        /// Unlike the video fields, the audio ones are plain enum values and do not depend on any
        /// table.
        /// </summary>
        public static readonly AudioCompressionType AudioCompressionAdpcm = AudioCompressionType.ADPCM;
        public static readonly AudioCompressionType AudioCompressionAac = AudioCompressionType.AAC;

        /// <summary>
        /// Bit n of an encode mode mask stands for the compression whose number is n.
        /// </summary>
        public static readonly Dictionary<int, VideoCompressionType> VideoCompressionNumberMap =
            Enumerable.Range(0, VideoCompressionNumberMapCount).ToDictionary(n => n, GetVideoCompressionByNumber);

        #endregion

        #region Métodos

        ///<summary>
        ///Obtém o tipo de compressão de áudio por string
        ///</summary>
        public static AudioCompressionType? GetAudioCompressionByString(string str)
        {
            // The dictionary uses the default case-sensitive comparer, which is why several case
            // and dot variants such as "G.711A" and "G711a" are listed separately; a null str
            // throws ArgumentNullException here.
            if (AudioCompressionNameMap.TryGetValue(str, out var type))
                return type;

            // Catches member names that have no alias, such as "MP3", but only with exact case,
            // and it also accepts numeric strings, so "3" yields (AudioCompressionType)3 even if
            // no member has that value. For example, "g711a" misses the table and this parse, so
            // it returns null.
            if (Enum.TryParse(str, out type))
                return type;

            // Null tells the caller the text is unknown; the list method below relies on this to
            // skip such entries.
            return null;
        }

        ///<summary>
        ///Obtém os tipos de compressão de áudio por strings
        ///</summary>
        public static List<AudioCompressionType> GetAudioCompressionsByStrings(List<string> strings)
        {
            // Order follows the input, and duplicates are kept: ["G711u", "G.711U"] gives two
            // G711u entries, unlike the video version below, which removes repeats.
            var compressionTypes = new List<AudioCompressionType>();

            // A null list throws here; null entries inside it throw in the dictionary lookup.
            strings.ForEach(str =>
            {
                var mapped = GetAudioCompressionByString(str);
                // Unknown names are dropped silently, so the result can be shorter than the input
                // or empty.
                if (mapped is not null)
                    compressionTypes.Add((AudioCompressionType)mapped);
            });

            return compressionTypes;
        }

        ////<summary>
        ////Obtém o tipo de compressão de vídeo por número
        ////</summary>
        public static VideoCompressionType GetVideoCompressionByNumber(int number)
        {
            // Used to build VideoCompressionNumberMap, so every bit position of an encode mode
            // mask gets a compression even when its number is undefined.
            if (Enum.IsDefined(typeof(VideoCompressionType), number))
                return (VideoCompressionType)number;

            // MPEG4 is the fallback for undefined numbers, so callers cannot tell an undefined
            // number from a real MPEG4 code.
            return VideoCompressionType.MPEG4;
        }

        /// <summary>
        /// Unlike GetVideoCompressionByNumber, this drops undefined numbers instead of turning them
        /// into MPEG4, and it keeps duplicates and input order.
        /// </summary>
        public static List<VideoCompressionType> GetVideoCompressionsByNumbers(List<int> numbers)
        {
            var compressionTypes = new List<VideoCompressionType>();

            // MoreLinq's ForEach runs straight away, so the list is fully built before it is
            // returned.
            numbers.Where(num => Enum.IsDefined(typeof(VideoCompressionType), num))
                .ForEach(num => compressionTypes.Add((VideoCompressionType)num));

            return compressionTypes;
        }

        ///<summary>
        ///Obtém o tipo de compressão de vídeo por string
        ///</summary>
        public static VideoCompressionType? GetVideoCompressionByString(string str)
        {
            // Case-sensitive lookup of aliases; "FCC-MPEG4" shares MPEG4 with "MPEG4", and both
            // "H.264" and "H_264" give H_264, the same value as the Main profile.
            if (VideoCompressionNameMap.TryGetValue(str, out var type))
                return type;

            // Lets exact enum member names with no alias, such as "H_264B", still resolve; numeric
            // strings parse too, defined or not.
            if (Enum.TryParse(str, out type))
                return type;

            // Null marks unknown text; the list method below skips it.
            return null;
        }

        ///<summary>
        ///Obtém os tipos de compressão de vídeo por strings
        ///</summary>
        public static List<VideoCompressionType> GetVideoCompressionsByStrings(List<string> strings)
        {
            var compressionTypes = new List<VideoCompressionType>();

            strings.ForEach(str =>
            {
                // Each entry goes through the same table-then-parse path as a single lookup.
                var mapped = GetVideoCompressionByString(str);

                // Repeats are skipped, so ["H.264", "H_264", "MJPG"] gives [H_264, MJPG]; Contains
                // is a linear scan of the growing list.
                if (mapped is not null && !compressionTypes.Contains((VideoCompressionType)mapped))
                    compressionTypes.Add((VideoCompressionType) mapped);
            });

            return compressionTypes;
        }

        ///<summary>
        ///Obtém o tipo de profile por string
        ///</summary>
        public static H264ProfileRank GetProfileByString(string str)
        {
            // The table maps both "" and "None" to NONE, so empty text is treated as having no
            // profile, not as an error.
            if (ProfileRankNameMap.TryGetValue(str, out var type))
                return type;

            // Catches member names such as "PROFILE_HIGH", with exact case only.
            if (Enum.TryParse(str, out type))
                return type;

            // Unlike the compression lookups, unknown text is not reported as null but turns into
            // NONE, the same result as empty text.
            return H264ProfileRank.NONE;
        }

        ///<summary>
        ///Obtém os tipos de profile por strings
        ///</summary>
        public static List<H264ProfileRank> GetProfileByStrings(List<string> strings)
        {
            var compressionTypes = new List<H264ProfileRank>();

            // Input order and duplicates are kept; only entries that resolve to NONE are removed.
            strings.ForEach(str =>
            {
                var mapped = GetProfileByString(str);
                // Since unknown text and "None" both end up as NONE, both are dropped here, so an
                // all-unknown input gives an empty list.
                if (mapped != H264ProfileRank.NONE)
                    compressionTypes.Add(mapped);
            });

            return compressionTypes;
        }

        /// <summary>
        /// Reverse lookup; values absent from VideoCompressionNameMap, such as H_264B, give null.
        /// </summary>
        public static string GetVideoByValue(VideoCompressionType value) => GetKeyByValue(VideoCompressionNameMap,value);
        /// <summary>
        /// G711u has many aliases, so which spelling comes back depends on the dictionary's
        /// enumeration order.
        /// </summary>
        public static string GetAudioByValue(AudioCompressionType value) => GetKeyByValue(AudioCompressionNameMap, value);
        /// <summary>
        /// NONE maps from both "" and "None", so which one comes back depends on enumeration order.
        /// </summary>
        public static string GetProfileByValue(H264ProfileRank value) => GetKeyByValue(ProfileRankNameMap, value);
        /// <summary>
        /// Two-step reverse lookup: H264_HC finds PROFILE_HIGH and then "High". A compression with
        /// no profile, such as MPEG4, makes FirstOrDefault yield default(H264ProfileRank), so the
        /// text returned depends on what the enum's zero value maps to.
        /// </summary>
        public static string GetProfileByVideoValue(VideoCompressionType value) => GetProfileByValue(ProfileRankCompressionMap.FirstOrDefault(x => x.Value.Equals(value)).Key);

        ///<summary>
        ///Obtém o tipo de compressão de vídeo a partir do tipo de perfil
        ///</summary>
        public static VideoCompressionType GetVideoByProfile(H264ProfileRank value) => ProfileRankCompressionMap.FirstOrDefault(x => x.Key.Equals(value)).Value;

        /// <summary>
        /// Scans all entries and returns the key of the first one whose value matches, so this is
        /// linear and, with aliases, returns only one of the spellings.
        /// </summary>
        public static string GetKeyByValue<T>(Dictionary<string, T> dictionary, T value)
        {
            // When nothing matches, FirstOrDefault returns a default KeyValuePair, whose Key is
            // null; callers get null rather than an exception.
            return dictionary.FirstOrDefault(x => x.Value.Equals(value)).Key;
        }

        ///<summary>
        /// Verifica se a compressão de vídeo é uma variante de H.264
        ///</summary>
        public static bool IsVideoCompressionH264(VideoCompressionType compressionType) => compressionType is VideoCompressionType.H_264 or VideoCompressionType.H_264B or VideoCompressionType.H_264E or VideoCompressionType.H264_HC;

        #endregion

    }
}
