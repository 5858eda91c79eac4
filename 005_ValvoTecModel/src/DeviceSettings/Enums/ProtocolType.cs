/*
 * Protocol identifiers with fixed values from NONE 0 to DHSD1 0x2D (45). Most are written in hex,
 * but PHILIPS and SONY are written in decimal as 30 and 40, which are 0x1E and 0x28, so the run
 * stays contiguous with no gaps or duplicates. A member added after DHSD1 without a value would
 * get 0x2E.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum ProtocolType
    {
        NONE = 0,
        AD1641M = 1,
        ADMATRIX = 2,
        BANKNOTE = 3,
        CATU = 4,
        EPTZ = 5,
        General = 6,
        HAIYU = 7,
        HD_CVI = 8,
        HY = 9,
        CALLAZO_1 = 0xA,
        CALLAZO_2 = 0xB,
        LILIN = 0xC,
        MERCER = 0xD,
        MERCER_1 = 0xE,
        PANASONIC = 0xF,
        PE5051K = 0x10,
        PELCO_9750 = 0x11,
        PELCOASCII = 0x12,
        PELCOD = 0x13,
        PELCOD_DON = 0x14,
        PELCOD_S = 0x15,
        PELCOD_S1 = 0x16,
        PELCOD1 = 0x17,
        PELCOP = 0x18,
        PELCOP_A = 0x19,
        PELCOP_HK = 0x1A,
        PELCOP1 = 0x1B,
        PELCOP1_A = 0x1C,
        PELCOP5 = 0x1D,
        PHILIPS = 30,
        PIH_717 = 0x1F,
        PelcoP_SD = 0x20,
        QT_2XXD = 0x21,
        RM110A = 0x22,
        SAE = 0x23,
        SAMSUNG = 0x24,
        SANLI = 0x25,
        SANTACHI = 0x26,
        SHARP = 0x27,
        SONY = 40,
        WV_CS850I = 0x29,
        WV_CS850II = 0x2A,
        WV_CS950 = 0x2B,
        YAAN = 0x2C,
        DHSD1 = 0x2D
    }
}
