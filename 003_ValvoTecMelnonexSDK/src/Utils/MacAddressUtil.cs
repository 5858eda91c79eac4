using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValvoTec.MelnonexSDK.Utils
{
    public static class MacAddressUtil
    {
        /// <summary>
        /// Converts Link-Local Address in IPv6 to MAC Address
        /// https://community.cisco.com/t5/switching/link-local-address-in-ipv6-meaning/td-p/1878911/page/2
        /// </summary>
        /// <param name="linkLocal"></param>
        /// <returns></returns>
        public static string ConvertLinkLocalToMac(string linkLocal)
        {
            // Input must start with the six characters fe80:: and hold four groups after them; the
            // prefix is cut by position, not matched.
            if (linkLocal != null)
            {
                // 1.Remove The fe80:: prefix
                string[] addressAry = linkLocal.Remove(0, 6).Split(':');

                // 2.Split each quantet into its two bytes
                var macAry = new List<string>();
                for (int i = 0; i < addressAry.Length; i++)
                {
                    // Restores leading zeros dropped in IPv6 text: "21a" becomes "021a", then
                    // splits into "02" and "1a".
                    addressAry[i] = addressAry[i].PadLeft(4, '0');
                    macAry.Add(addressAry[i].Substring(0, 2));
                    macAry.Add(addressAry[i].Substring(2, 2));
                }

                // 3.Convert the first quantet into binary and reverse the 7th bit
                StringBuilder firstQuantetBin = new StringBuilder(ConvertHexToBin(macAry[0]));
                // Index 6 of eight digits is the 0x02 bit: 02 becomes 00000010, flips to 00000000,
                // and returns as 00.
                firstQuantetBin[6] = (firstQuantetBin[6] == '0') ? '1' : '0';

                macAry[0] = ConvertBinToHex(firstQuantetBin.ToString());

                // 4.Remove the fffe from the middle of the address
                macAry.RemoveAt(4);
                // Index 4 goes first so index 3 still holds ff; fe80::21a:2bff:fe3c:4d5e yields
                // 00:1a:2b:3c:4d:5e.
                macAry.RemoveAt(3);

                return string.Join(":", macAry);
            }

            return null;
        }

        /// <summary>
        /// Converts MAC Address To Link-Local Address in IPv6
        /// https://community.cisco.com/t5/switching/link-local-address-in-ipv6-meaning/td-p/1878911/page/2
        /// </summary>
        /// <param name="mac"></param>
        /// <returns></returns>
        public static string ConvertMacToLinkLocal(string mac)
        {
            if (mac != null)
            {
                // 1.Isolate the MAC address
                List<string> macAry = mac.Split(':').ToList();

                // 2.Insert the hexadecimal value of fffe into the middle of the MAC address
                macAry.Insert(3, "ff");
                macAry.Insert(4, "fe");

                // 3.Convert the first quantet into binary and reverse the 7th bit
                StringBuilder firstQuantetBin = new StringBuilder(ConvertHexToBin(macAry[0]));
                firstQuantetBin[6] = (firstQuantetBin[6] == '0') ? '1' : '0';

                macAry[0] = ConvertBinToHex(firstQuantetBin.ToString());

                // 4.Add the fe80:: prefix in front of the address
                return $"fe80::{macAry[0]}{macAry[1]}:{macAry[2]}{macAry[3]}:{macAry[4]}{macAry[5]}:{macAry[6]}{macAry[7]}";
            }

            return null;
        }

        public static string ConvertHexToBin(string hex)
        {
            if (hex != null)
            {
                // Padding to eight digits keeps index 6 on the 0x02 bit for values up to ff.
                return Convert.ToString(Convert.ToInt32(hex, 16), 2).PadLeft(8, '0');
            }

            return null;
        }

        public static string ConvertBinToHex(string bin)
        {
            if (bin != null)
            {
                // Output is lowercase hex padded to two digits.
                return Convert.ToString(Convert.ToInt32(bin, 2), 16).PadLeft(2, '0');
            }

            return null;
        }
    }
}
