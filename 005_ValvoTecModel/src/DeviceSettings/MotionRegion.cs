/*
 * Reduces a grid of motion-detection cells to the bounding box of its set cells, scaled to a
 * 0..8191 coordinate range, and carries id, name, sensitivity and threshold values with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class MotionRegion
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public BitArray[] Region { get; set; }
        public int Sensitivity { get; set; }
        public int Threshold { get; set; }

        /// <summary>
        /// Returns [minX, minY, maxX, maxY]; the max values are one past the last set cell before
        /// scaling, and a grid with no set cell returns four zeros.
        /// </summary>
        public List<int> Window(int rows, int columns)
        {
            var heightDivider = 8191.0 / rows;
            var widthDivider = 8191.0 / columns;

            var minX = -1;
            var minY = -1;
            var maxX = -1;
            var maxY = -1;
            var hasDrawn = false;

            for (var i = 0; i < Region.Length; i++)
            {
                for (var j = 0; j < Region[i].Length; j++)
                {
                    if (!Region[i][j]) continue;
                    hasDrawn = true;
                    // X is mirrored: column j maps to 21 - j, so j = 0 gives 21 and j = 21 gives
                    // 0; Y is the row index unchanged.
                    if (minX == -1 || (21-j) < minX)
                    {
                        minX = 21 - j;
                    }
                    if (minY == -1 || i < minY)
                    {
                        minY = i;
                    }
                    if (maxX == -1 || (21-j) > maxX)
                    {
                        maxX = 21 - j;
                    }
                    if (maxY == -1 || i > maxY)
                    {
                        maxY = i;
                    }
                }
            }
            if (minX == -1) minX = 0;
            if (minY == -1) minY = 0;
            if (maxX == -1) maxX = 0;
            if (maxY == -1) maxY = 0;
            if (hasDrawn)
            {
                // Worked case: one set cell at row 2, column 21 gives x 0..1 and y 2..3; with 22
                // columns and 18 rows that scales to 0, 910, 372, 1365.
                maxX += 1;
                maxY += 1;
            }
            // X is scaled by widthDivider and Y by heightDivider, so each is divided by its own
            // axis count (columns for X, rows for Y). Truncation rounds down, so with rows = 18
            // cell 1 maps to 455.
            return new List<int> { Convert.ToInt32(Math.Truncate(minX * widthDivider)), Convert.ToInt32(Math.Truncate(minY * heightDivider)), Convert.ToInt32(Math.Truncate(maxX * widthDivider)), Convert.ToInt32(Math.Truncate(maxY * heightDivider)) };
        }
    }
}
