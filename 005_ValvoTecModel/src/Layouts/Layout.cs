using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// A grid of RowSize by ColumnSize cells in which neighbouring cells can be merged: a cell is
    /// merged with the cell below it, or to its right, where the separator between them is off.
    /// </summary>
    public class Layout : NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// The largest number of rows and of columns; the stored separators hold this many of each.
        /// </summary>
        public const int MaxSize = 8;

        // A new layout has every separator on, so each cell is a view of its own.
        private bool[][] _rowSeparator = CreateSeparators(true);
        private bool[][] _columnSeparator = CreateSeparators(true);

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Column("Height")]
        public int RowSize { get; set; }

        [Column("Width")]
        public int ColumnSize { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public bool IsMonitorFullscreen { get; set; }

        /// <summary>
        /// RowSeparator[r][c] is the separator below the cell in row r and column c.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool[][] RowSeparator
        {
            get => _rowSeparator;
            set => _rowSeparator = value ?? CreateSeparators(false);
        }

        /// <summary>
        /// ColumnSeparator[r][c] is the separator to the right of the cell in row r and column c.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool[][] ColumnSeparator
        {
            get => _columnSeparator;
            set => _columnSeparator = value ?? CreateSeparators(false);
        }

        /// <summary>
        /// Stored form of RowSeparator: bit r * MaxSize + c holds RowSeparator[r][c].
        /// </summary>
        public long RowSeparatorData
        {
            get => ToBits(_rowSeparator);
            set => _rowSeparator = FromBits(value);
        }

        /// <summary>
        /// Stored form of ColumnSeparator, with the same bit order as RowSeparatorData.
        /// </summary>
        public long ColumnSeparatorData
        {
            get => ToBits(_columnSeparator);
            set => _columnSeparator = FromBits(value);
        }

        private static bool[][] CreateSeparators(bool value)
        {
            var separators = new bool[MaxSize][];
            for (int r = 0; r < MaxSize; r++)
            {
                separators[r] = new bool[MaxSize];
                for (int c = 0; c < MaxSize; c++)
                {
                    separators[r][c] = value;
                }
            }
            return separators;
        }

        private static long ToBits(bool[][] separators)
        {
            long bits = 0;
            for (int r = 0; r < Math.Min(separators.Length, MaxSize); r++)
            {
                var row = separators[r];
                for (int c = 0; row != null && c < Math.Min(row.Length, MaxSize); c++)
                {
                    if (row[c])
                    {
                        bits |= 1L << (r * MaxSize + c);
                    }
                }
            }
            return bits;
        }

        private static bool[][] FromBits(long bits)
        {
            var separators = CreateSeparators(false);
            for (int r = 0; r < MaxSize; r++)
            {
                for (int c = 0; c < MaxSize; c++)
                {
                    separators[r][c] = (bits & (1L << (r * MaxSize + c))) != 0;
                }
            }
            return separators;
        }
    }
}
