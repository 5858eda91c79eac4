/*
 * Represents an amount of storage as a signed whole number of bytes, with 1024-based units for
 * reading and writing it. TryParse turns text such as "1.5 MB" into bytes. ToString renders the
 * count back through specifiers like "A2" or "M1*", which choose the unit, the number of decimals
 * and whether a suffix is shown. Equality, hashing, comparison and arithmetic all work only on the
 * single bytes field. The IConvertible and IXmlSerializable members expose that same integer, so
 * XML holds the plain byte count rather than formatted text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Text.RegularExpressions;

namespace ValvoTec.Core.Utils
{
    [Serializable]
    public struct DataSize :
        IFormattable, IComparable<DataSize>, IComparable, IConvertible, IEquatable<DataSize>, IXmlSerializable
    {
        #region Static Fields
        /// <summary>
        /// Each unit is 1024 times the one before, so 1 MB = 1,048,576 bytes and 1 TB =
        /// 1,099,511,627,776 bytes.
        /// </summary>
        public const long ByteSize = 1;
        public const long KilobyteSize = 1024;
        public const long MegabyteSize = 1024 * KilobyteSize;
        public const long GigabyteSize = 1024 * MegabyteSize;
        public const long TerabyteSize = 1024 * GigabyteSize;
        /// <summary>
        /// Suffixes that ToString writes. TryParse accepts these plus the longer spellings listed
        /// in its switch.
        /// </summary>
        public const string ByteSuffix = "B";
        public const string KilobyteSuffix = "KB";
        public const string MegabyteSuffix = "MB";
        public const string GigabyteSuffix = "GB";
        public const string TerabyteSuffix = "TB";

        /// <summary>
        /// A unit letter, an optional digit run for the number of decimals, and an optional '*'
        /// that drops the suffix. For example, "m1*" gives unit M, precision 1 and no suffix. Case
        /// is ignored, and Match finds the first such run anywhere in the format string.
        /// </summary>
        private static readonly Regex formatRegex =
            new Regex(@"(?<unit>A|B|K|M|G|T)(?<precision>\d+)?(?<nosuffix>\*)?",
                      RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        #endregion

        #region Private Fields
        /// <summary>
        /// The only state. default(DataSize) is zero bytes, and negative values are allowed.
        /// </summary>
        private long bytes;
        #endregion

        #region Constructors
        public DataSize(long bytes)
        {
            this.bytes = bytes;
        }
        #endregion

        #region Instance Properties
        /// <summary>
        /// The Total properties divide in decimal, so fractions are kept: 1536 bytes gives
        /// TotalKilobytes 1.5 and TotalMegabytes 0.00146484375.
        /// </summary>
        public decimal TotalTerabytes
        {
            get { return bytes/new decimal(TerabyteSize); }
        }

        public decimal TotalGigabytes
        {
            get { return bytes/new decimal(GigabyteSize); }
        }

        public decimal TotalMegabytes
        {
            get { return bytes/new decimal(MegabyteSize); }
        }

        public decimal TotalKilobytes
        {
            get { return bytes/new decimal(KilobyteSize); }
        }

        public decimal TotalBytes
        {
            get { return bytes; }
        }

        public long Bytes
        {
            get { return bytes; }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Same rules as TryParse without requireUnit, but null throws ArgumentNullException and
        /// any other rejected text throws FormatException.
        /// </summary>
        public static DataSize Parse(string input)
        {
            if (input == null) throw new ArgumentNullException("input");

            DataSize result;

            if (TryParse(input, out result)) return result;

            throw new FormatException("Could not parse the specified string into a DataSize.");
        }

        public static bool TryParse(string input, out DataSize dataSize)
        {
            return TryParse(input, false, out dataSize);
        }

        /// <summary>
        /// Text is "&lt;number&gt; &lt;unit&gt;", split at the first space. "1.5 MB" gives 1.5 ×
        /// 1,048,576 = 1,572,864 bytes. "1.5MB" fails, because the whole string must then parse as
        /// a number. "1 000 KB" also fails, because "000 KB" is not a known unit.
        /// </summary>
        public static bool TryParse(string input, bool requireUnit, out DataSize dataSize)
        {
            dataSize = default(DataSize);

            if (string.IsNullOrEmpty(input)) return false;

            input = input.Trim();

            string numberText = null;
            string suffix = null;

            int spaceIndex = input.IndexOf(' ');
            if (spaceIndex > -1)
            {
                numberText = input.Substring(0, spaceIndex).Trim();
                suffix = input.Substring(spaceIndex + 1).Trim();
            }
            else
            {
                // Without a space the number counts as bytes, unless requireUnit is set; then the
                // text is rejected.
                if (requireUnit) return false;
                numberText = input;
                suffix = "B";
            }

            decimal number = 0;

            // A null provider means the current culture decides the decimal and group separators.
            // So "1,5 KB" means 1.5 KB in cultures that use a comma as the decimal separator.
            if (decimal.TryParse(numberText, NumberStyles.Number, null, out number))
            {
                // Units are compared in upper case with the invariant culture, so "gigs" and
                // "GiGaByTe" match the same case.
                switch (suffix.ToUpper(CultureInfo.InvariantCulture))
                {
                    case "K":
                    case "KB":
                    case "KBYTE":
                    case "KBYTES":
                    case "KILOBYTE":
                    case "KILOBYTES":
                        number *= KilobyteSize;
                                break;
                    case "M":
                    case "MB":
                    case "MEG":
                    case "MEGS":
                    case "MBYTE":
                    case "MBYTES":
                    case "MEGABYTE":
                    case "MEGABYTES":
                        number*= MegabyteSize;
                                break;
                    case "G":
                    case "GB":
                    case "GIG":
                    case "GIGS":
                    case "GBYTE":
                    case "GBYTES":
                    case "GIGABYTE":
                    case "GIGABYTES":
                        number *= GigabyteSize;
                                break;
                    case "T":
                    case "TB":
                    case "TBYTE":
                    case "TBYTES":
                    case "TERABYTE":
                    case "TERABYTES":
                        number *= TerabyteSize;
                                break;
                    // Bytes skip the multiplication. The cast still truncates, so "2.9 B" gives 2
                    // bytes.
                    case "B":
                    case "BYTE":
                    case "BYTES":
                        dataSize = new DataSize((long) number);
                        return true;
                    default:
                        return false;
                }

                // The cast drops any fraction: "0.5 K" gives 512 bytes and "0.001 K" gives 1. A
                // value outside the long range throws OverflowException here instead of returning
                // false.
                dataSize = new DataSize((long) number);
                return true;
            }

            return false;
        }

        public static int Compare(DataSize x, DataSize y)
        {
            return x.CompareTo(y);
        }

        public static bool Equals(DataSize x, DataSize y)
        {
            return x.Equals(y);
        }
        #endregion

        #region Object Overrides
        /// <summary>
        /// Boxed DataSize values compare by byte count. null and any other type give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is DataSize) && Equals((DataSize) obj);
        }

        public override int GetHashCode()
        {
            return bytes.GetHashCode();
        }

        /// <summary>
        /// "A" chooses the largest unit with a whole part of at least 1, shown with two decimals.
        /// </summary>
        public override string ToString()
        {
            return ToString("A", CultureInfo.CurrentCulture);
        }

        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }
        #endregion

        #region Operators/Conversions

        #region Equality
        public static bool operator ==(DataSize left, DataSize right)
        {
            return left.bytes == right.bytes;
        }

        public static bool operator !=(DataSize left, DataSize right)
        {
            return left.bytes != right.bytes;
        }
        #endregion

        #region Comparison
        public static bool operator >(DataSize left, DataSize right)
        {
            return left.bytes > right.bytes;
        }

        public static bool operator <(DataSize left, DataSize right)
        {
            return left.bytes < right.bytes;
        }

        public static bool operator >=(DataSize left, DataSize right)
        {
            return left.bytes >= right.bytes;
        }

        public static bool operator <=(DataSize left, DataSize right)
        {
            return left.bytes <= right.bytes;
        }
        #endregion

        #region Implicit/Explicit Conversions
        public static DataSize operator +(DataSize operand)
        {
            return operand;
        }

        /// <summary>
        /// Unary and binary operators act on raw byte counts with normal long arithmetic, so
        /// results can be negative.
        /// </summary>
        public static DataSize operator -(DataSize operand)
        {
            return new DataSize(-operand.bytes);
        }

        public static DataSize operator ++(DataSize operand)
        {
            return new DataSize(operand.bytes + 1);
        }

        public static DataSize operator --(DataSize operand)
        {
            return new DataSize(operand.bytes - 1);
        }

        public static DataSize operator +(DataSize left, DataSize right)
        {
            return new DataSize(left.bytes + right.bytes);
        }

        public static DataSize operator -(DataSize left, DataSize right)
        {
            return new DataSize(left.bytes - right.bytes);
        }

        public static DataSize operator *(DataSize left, DataSize right)
        {
            return new DataSize(left.bytes*right.bytes);
        }

        /// <summary>
        /// Integer division truncates: 5 bytes / 2 bytes gives 2 bytes. A zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        public static DataSize operator /(DataSize left, DataSize right)
        {
            return new DataSize(left.bytes/right.bytes);
        }

        /// <summary>
        /// Implicit conversions to long and decimal let a DataSize be used directly where a number
        /// is expected. The reverse needs an explicit cast.
        /// </summary>
        public static implicit operator long(DataSize operand)
        {
            return operand.bytes;
        }

        public static implicit operator decimal(DataSize operand)
        {
            return operand.TotalBytes;
        }

        public static explicit operator DataSize(long operand)
        {
            return new DataSize(operand);
        }

        public static explicit operator string(DataSize operand)
        {
            return operand.ToString();
        }
        #endregion
        #endregion

        #region IFormattable Interface
        /// <summary>
        /// A null or empty format means "A". Precision defaults to 2 and must be 0–99. A digit run
        /// too long for int is rejected too.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "A";

            var match = formatRegex.Match(format);
            if (match.Success)
            {
                decimal size;
                int precision;

                if (match.Groups["precision"].Success)
                {
                    if (int.TryParse(match.Groups["precision"].Value, out precision))
                    {
                        if (precision > 99 || precision < 0)
                            throw new FormatException("Invalid format specifier.");
                    }
                    else
                    {
                        throw new FormatException("Invalid format specifier.");
                    }
                }
                else
                {
                    precision = 2;
                }

                string suffix;
                switch (match.Groups["unit"].Value.ToUpper(CultureInfo.InvariantCulture))
                {
                    case "A":
                        // Math.Abs lets negative sizes pick a unit the same way: −1536 bytes gives
                        // "-1.50 KB". Checks run from TB down, so 1,048,575 bytes stays in KB as
                        // 1,023.999…, which rounds to "1,024.00 KB" with N2.
                        if (decimal.Truncate(Math.Abs(TotalTerabytes)) >= 1)
                        {
                            size = TotalTerabytes;
                            suffix = TerabyteSuffix;
                        }
                        else if (decimal.Truncate(Math.Abs(TotalGigabytes)) >= 1)
                        {
                            size = TotalGigabytes;
                            suffix = GigabyteSuffix;
                        }
                        else if (decimal.Truncate(Math.Abs(TotalMegabytes)) >= 1)
                        {
                            size = TotalMegabytes;
                            suffix = MegabyteSuffix;
                        }
                        else if (decimal.Truncate(Math.Abs(TotalKilobytes)) >= 1)
                        {
                            size = TotalKilobytes;
                            suffix = KilobyteSuffix;
                        }
                        else
                        {
                            size = TotalBytes;
                            suffix = ByteSuffix;
                            // Whole bytes are always shown without decimals, so a precision given
                            // with "A" has no effect below 1 KB.
                            precision = 0;
                        }
                        break;
                    case "B":
                        size = TotalBytes;
                        suffix = ByteSuffix;
                        // "B" also forces precision 0, so "B5" prints the same as "B".
                        precision = 0;
                        break;
                    case "K":
                        size = TotalKilobytes;
                        suffix = KilobyteSuffix;
                        break;
                    case "M":
                        size = TotalMegabytes;
                        suffix = MegabyteSuffix;
                        break;
                    case "G":
                        size = TotalGigabytes;
                        suffix = GigabyteSuffix;
                        break;
                    case "T":
                        size = TotalTerabytes;
                        suffix = TerabyteSuffix;
                        break;
                    default:
                        throw new FormatException("Invalid format specifier.");
                }

                if (match.Groups["nosuffix"].Success)
                {
                    // With '*', only the number is written: "K1*" of 1536 bytes gives "1.5". The
                    // "N" format adds group separators from formatProvider.
                    return string.Format(formatProvider, "{0:N" + precision + "}", size);
                }

                // The number and suffix are separated by one space, matching the "<number> <unit>"
                // shape that TryParse reads back.
                return string.Format(formatProvider, "{0:N" + precision + "} {1}", size, suffix);
            }

            throw new FormatException("Invalid format specifier.");
        }
        #endregion

        #region IComparable<DataSize> Interface
        public int CompareTo(DataSize other)
        {
            return bytes.CompareTo(other.bytes);
        }
        #endregion

        #region IComparable Interface
        /// <summary>
        /// Only another DataSize compares. Any other value, including null, throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is DataSize) return CompareTo((DataSize) obj);

            throw new ArgumentException("Compared value is not a DataSize.", "obj");
        }
        #endregion

        #region IConvertible Interface
        /// <summary>
        /// Reports Int64, because the value is a single long byte count.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.Int64;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return bytes != 0;
        }

        /// <summary>
        /// Narrowing conversions cast the long directly. In an unchecked context only the low bits
        /// remain, so 300 bytes gives a byte value of 44.
        /// </summary>
        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return (byte) bytes;
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            // No meaningful char or date exists for a byte count, so both conversions always
            // throw.
            throw new InvalidCastException("Cannot convert from Einstein.DataSize to System.Char.");
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot convert from Einstein.DataSize to System.DateTime.");
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return bytes;
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return bytes;
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return (short) bytes;
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return (int) bytes;
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return bytes;
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            return (sbyte) bytes;
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return bytes;
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString("A", provider);
        }

        /// <summary>
        /// Dispatches to the matching IConvertible member. string uses the "A" format, DataSize
        /// returns itself, and unlisted types throw InvalidCastException.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            IConvertible conv = this;

            if (conversionType == typeof (string)) return conv.ToString(provider);
            if (conversionType == typeof (DataSize)) return this;
            if (conversionType == typeof (uint)) return conv.ToUInt32(provider);
            if (conversionType == typeof (int)) return conv.ToInt32(provider);
            if (conversionType == typeof (ulong)) return conv.ToUInt64(provider);
            if (conversionType == typeof (long)) return conv.ToInt64(provider);
            if (conversionType == typeof (float)) return conv.ToSingle(provider);
            if (conversionType == typeof (double)) return conv.ToDouble(provider);
            if (conversionType == typeof (decimal)) return conv.ToDecimal(provider);
            if (conversionType == typeof (byte)) return conv.ToByte(provider);
            if (conversionType == typeof (sbyte)) return conv.ToSByte(provider);
            if (conversionType == typeof (ushort)) return conv.ToUInt16(provider);
            if (conversionType == typeof (short)) return conv.ToInt16(provider);
            if (conversionType == typeof (bool)) return conv.ToBoolean(provider);
            if (conversionType == typeof (DateTime)) return conv.ToDateTime(provider);
            if (conversionType == typeof (char)) return conv.ToChar(provider);

            throw new InvalidCastException("Unable to convert DataSize to the requested type.");
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return (ushort) bytes;
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            return (uint) bytes;
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return (ulong) bytes;
        }
        #endregion

        #region IEquatable<DataSize> Interface
        public bool Equals(DataSize other)
        {
            return bytes == other.bytes;
        }
        #endregion

        #region IXmlSerializable Interface
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Reads the element's whole text as a long and moves the reader past the element, so
            // the XML must hold a plain integer and not a formatted string like "1.5 MB".
            bytes = reader.ReadElementContentAsLong();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Writes only the byte count as the element's text. This is the form ReadXml expects
            // back.
            writer.WriteValue(bytes);
        }
        #endregion
    }
}
