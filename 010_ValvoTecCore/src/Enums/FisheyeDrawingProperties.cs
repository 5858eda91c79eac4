/*
 * Describes how each fisheye visualization splits the view into rectangular regions, using shared
 * read-only instances, one per visualization value, that ByVisualization looks up. Each instance
 * holds a region count, the index of the main region, two flags and width and height shares, all
 * given as fractions of the whole view. GetRegionOffsetRatio turns a region index into that
 * region's top-left corner in the same fraction space. GetRegionByPosition adds the main or
 * secondary shares to those corners to find which region holds a point. GetMultipliers scales a
 * base width and height to the overall size a layout needs.
 */
using ValvoTec.Model.Devices;
using System;
using System.Linq;
using System.Windows;

namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// The constructor is private, so the static instances below are the only objects of this type
    /// that can exist, and ByVisualization hands out one of them rather than a new object.
    /// </summary>
    public class FisheyeDrawingProperties
    {
        /// <summary>
        /// Arguments are the visualization, the region count, the main region index, the two warp
        /// flags, then the main column and row shares and the secondary column and row shares.
        /// Circle is a single region 0 that is also the main one and covers the whole 1.0 by 1.0
        /// area; its secondary shares are 0 because there are no other regions.
        /// </summary>
        public static readonly FisheyeDrawingProperties Circle = new FisheyeDrawingProperties(FisheyeVisualization.Circle, 1, 0, false, false, 1.0, 1.0, 0.0, 0.0);
        /// <summary>
        /// Region 0 spans rows 0 to 0.711, and main region 1 sits below it from 0.711 to 1.0 (0.711
        /// + 0.289); both regions take the full width.
        /// </summary>
        public static readonly FisheyeDrawingProperties MainWithPanoramic = new FisheyeDrawingProperties(FisheyeVisualization.MainWithPanoramic, 2, 1, true, true, 1.0, 0.289, 1.0, 0.711);
        /// <summary>
        /// Two regions, each half the height, stacked one above the other; the main index is 0.
        /// </summary>
        public static readonly FisheyeDrawingProperties DoublePanoramic = new FisheyeDrawingProperties(FisheyeVisualization.DoublePanoramic, 2, 0, false, true, 1.0, 0.5, 1.0, 0.5);
        /// <summary>
        /// A 2-by-2 grid of half-width, half-height cells, with region 0 as the main one.
        /// </summary>
        public static readonly FisheyeDrawingProperties CircleWithThreeSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.CircleWithThreeSecondaries, 4, 0, true, false, 0.5, 0.5, 0.5, 0.5);
        public static readonly FisheyeDrawingProperties Panoramic = new FisheyeDrawingProperties(FisheyeVisualization.Panoramic, 1, 0, false, true, 1, 1, 1, 1);
        /// <summary>
        /// Main region 0 takes the left 0.359 of the width at full height; regions 1 to 4 form a
        /// 2-by-2 block of 0.3205 by 0.5 cells to its right, ending at 0.359 + 2 × 0.3205 = 1.0.
        /// </summary>
        public static readonly FisheyeDrawingProperties LeftMainWithFourSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.LeftMainWithFourSecondaries, 5, 0, true, true, 0.359, 1.0, 0.3205, 0.5);
        /// <summary>
        /// A 3-by-3 grid of one-third cells in which main region 4 is the centre cell.
        /// </summary>
        public static readonly FisheyeDrawingProperties MainWithEightSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.MainWithEightSecondaries, 9, 4, true, true, 0.333, 0.333, 0.333, 0.333);
        public static readonly FisheyeDrawingProperties LeftCircleWithFourSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.LeftCircleWithFourSecondaries, 5, 0, true, false, 0.359, 1.0, 0.3205, 0.5);
        /// <summary>
        /// Regions 0 to 5 are two rows of three cells, each 0.333 wide and 0.355 high; main region
        /// 6 is a full-width strip from 0.71 (2 × 0.355) down to 1.0.
        /// </summary>
        public static readonly FisheyeDrawingProperties PanoramicWithSixSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.PanoramicWithSixSecondaries, 7, 6, true, true, 1.0, 0.29, 0.333, 0.355);
        public static readonly FisheyeDrawingProperties CircleWithEightSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.CircleWithEightSecondaries, 9, 4, true, false, 0.333, 0.333, 0.333, 0.333);
        /// <summary>
        /// Main region 0 takes the left 0.358; regions 1 and 2 are full-height columns starting at
        /// 0.358 and 0.6798.
        /// </summary>
        public static readonly FisheyeDrawingProperties LeftCircleWithTwoSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.LeftCircleWithTwoSecondaries, 3, 0, true, false, 0.358, 1.0, 0.3218, 1.0);
        public static readonly FisheyeDrawingProperties MainwithThreeSecondaries = new FisheyeDrawingProperties(FisheyeVisualization.MainwithThreeSecondaries, 4, 0, true, true, 0.5, 0.5, 0.5, 0.5);

        private FisheyeDrawingProperties(FisheyeVisualization visualization, int numberOfRegions, int mainRegion, bool warpIsDrawn, bool warpIsPanoramic, double mainColumnShare, double mainRowShare, double secondaryColumnShare, double secondaryRowShare)
        {
            Visualization = visualization;
            NumberOfRegions = numberOfRegions;
            MainRegion = mainRegion;
            WarpIsDrawn = warpIsDrawn;
            WarpIsPanoramic = warpIsPanoramic;
            MainColumnShare = mainColumnShare;
            MainRowShare = mainRowShare;
            SecondaryColumnShare = secondaryColumnShare;
            SecondaryRowShare = secondaryRowShare;
        }

        /// <summary>
        /// Maps an enum value to its shared instance; any value without a case, including an
        /// integer cast to the enum outside its named values, throws ArgumentOutOfRangeException.
        /// </summary>
        public static FisheyeDrawingProperties ByVisualization(FisheyeVisualization visualization)
        {
            switch (visualization)
            {
                case FisheyeVisualization.Circle:
                    return Circle;
                case FisheyeVisualization.MainWithPanoramic:
                    return MainWithPanoramic;
                case FisheyeVisualization.DoublePanoramic:
                    return DoublePanoramic;
                case FisheyeVisualization.CircleWithThreeSecondaries:
                    return CircleWithThreeSecondaries;
                case FisheyeVisualization.Panoramic:
                    return Panoramic;
                case FisheyeVisualization.LeftMainWithFourSecondaries:
                    return LeftMainWithFourSecondaries;
                case FisheyeVisualization.MainWithEightSecondaries:
                    return MainWithEightSecondaries;
                case FisheyeVisualization.LeftCircleWithFourSecondaries:
                    return LeftCircleWithFourSecondaries;
                case FisheyeVisualization.PanoramicWithSixSecondaries:
                    return PanoramicWithSixSecondaries;
                case FisheyeVisualization.CircleWithEightSecondaries:
                    return CircleWithEightSecondaries;
                case FisheyeVisualization.LeftCircleWithTwoSecondaries:
                    return LeftCircleWithTwoSecondaries;
                case FisheyeVisualization.MainwithThreeSecondaries:
                    return MainwithThreeSecondaries;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Multiplies the base width and height by per-layout factors and truncates each product to
        /// int. Example: for LeftMainWithFourSecondaries at 1600 by 900, the column factor is 2.0 ×
        /// 900 / 1600 + 2 = 3.125, so the result is (5000, 1800).
        /// </summary>
        public Tuple<int, int> GetMultipliers(int width, int height)
        {
            double columnMultiplier = 1.0, rowMultiplier = 1.0;

            switch (Visualization)
            {
                case FisheyeVisualization.Circle:
                    columnMultiplier = 1.0;
                    rowMultiplier = 1.0;
                    break;
                case FisheyeVisualization.MainWithPanoramic:
                    columnMultiplier = 1.2;
                    rowMultiplier = 1.0;
                    break;
                case FisheyeVisualization.DoublePanoramic:
                    columnMultiplier = 1.2;
                    rowMultiplier = 1.0;
                    break;
                case FisheyeVisualization.CircleWithThreeSecondaries:
                    columnMultiplier = 2.0;
                    rowMultiplier = 2.0;
                    break;
                case FisheyeVisualization.Panoramic:
                    columnMultiplier = 1.0;
                    rowMultiplier = 1.0;
                    break;
                case FisheyeVisualization.LeftMainWithFourSecondaries:
                    // The leading 2.0 makes the division floating point; with integer operands,
                    // 900 / 1600 would give 0.
                    columnMultiplier = 2.0 * height / width + 2;
                    rowMultiplier = 2.0;
                    break;
                case FisheyeVisualization.MainWithEightSecondaries:
                    columnMultiplier = 3.0;
                    rowMultiplier = 3.0;
                    break;
                case FisheyeVisualization.LeftCircleWithFourSecondaries:
                    columnMultiplier = 2.0 * height / width + 2;
                    rowMultiplier = 2.0;
                    break;
                case FisheyeVisualization.PanoramicWithSixSecondaries:
                    columnMultiplier = 3.0;
                    rowMultiplier = 3.0;
                    break;
                case FisheyeVisualization.CircleWithEightSecondaries:
                    columnMultiplier = 3.0;
                    rowMultiplier = 3.0;
                    break;
                case FisheyeVisualization.LeftCircleWithTwoSecondaries:
                    // The row factor width / height makes the returned height roughly equal to the
                    // input width; at 1600 by 900 the column factor is 1 + 1800 / 1600 = 2.125,
                    // giving a width of 3400.
                    columnMultiplier = 1 + 2.0 * height / width;
                    rowMultiplier = 1.0 * width / height;
                    break;
                case FisheyeVisualization.MainwithThreeSecondaries:
                    columnMultiplier = 2.0;
                    rowMultiplier = 2.0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The cast to int truncates toward zero, so fractional pixels are dropped rather than
            // rounded.
            return new Tuple<int, int>((int)(width * columnMultiplier), (int)(height * rowMultiplier));
        }

        /// <summary>
        /// Returns offsets ratios of region with current wideness ratios applied.
        /// </summary>
        /// <param name="regionNumber">Number of the region starting from 0.</param>
        public Tuple<double, double> GetRegionOffsetRatio(int regionNumber)
        {
            // No range check is made on regionNumber; an index past NumberOfRegions still gets an
            // offset from the same formula.
            double columnOffset = 0.0, rowOffset = 0.0;
            switch (Visualization)
            {
                case FisheyeVisualization.Circle:
                    columnOffset = 0.0;
                    rowOffset = 0.0;
                    break;
                case FisheyeVisualization.MainWithPanoramic:
                    columnOffset = 0.0;
                    // Only main region 1 is pushed down, by 0.711 × 1; region 0 stays at the top.
                    rowOffset = regionNumber == MainRegion ? SecondaryRowShare * (regionNumber) : 0.0;
                    break;
                case FisheyeVisualization.DoublePanoramic:
                    columnOffset = 0.0;
                    rowOffset = SecondaryRowShare * (regionNumber);
                    break;
                case FisheyeVisualization.CircleWithThreeSecondaries:
                    // Region n sits in column n % 2 and row n / 2 (truncated), so region 3 starts
                    // at (0.5, 0.5).
                    columnOffset = SecondaryColumnShare * ((regionNumber) % 2);
                    rowOffset = SecondaryRowShare * Math.Truncate(regionNumber / 2.0);
                    break;
                case FisheyeVisualization.Panoramic:
                    columnOffset = 0.0;
                    rowOffset = 0.0;
                    break;
                case FisheyeVisualization.LeftMainWithFourSecondaries:
                    // Odd secondaries sit in the column right after the main region, and even ones
                    // one cell further right; rows come from (n - 1) / 2, so region 3 starts at
                    // (0.359, 0.5) and region 4 at (0.6795, 0.5).
                    columnOffset = regionNumber == MainRegion ? 0.0 : ((regionNumber) % 2 == 0 ? MainColumnShare + SecondaryColumnShare : MainColumnShare);
                    rowOffset = regionNumber == MainRegion ? 0 : SecondaryRowShare * Math.Truncate((regionNumber - 1) / 2.0);
                    break;
                case FisheyeVisualization.MainWithEightSecondaries:
                    // Column is n % 3 and row is n / 3 (truncated): region 5 starts at (0.666,
                    // 0.333).
                    columnOffset = SecondaryColumnShare * ((regionNumber) % 3);
                    rowOffset = SecondaryRowShare * Math.Truncate(regionNumber / 3.0);
                    break;
                case FisheyeVisualization.LeftCircleWithFourSecondaries:
                    columnOffset = regionNumber == MainRegion ? 0.0 : ((regionNumber) % 2 == 0 ? MainColumnShare + SecondaryColumnShare : MainColumnShare);
                    rowOffset = regionNumber == MainRegion ? 0 : SecondaryRowShare * Math.Truncate((regionNumber - 1) / 2.0);
                    break;
                case FisheyeVisualization.PanoramicWithSixSecondaries:
                    // Main region 6 starts at column 0 and row 0.71; the other regions fill a
                    // three-column grid, so region 4 starts at (0.333, 0.355).
                    columnOffset = regionNumber == MainRegion ? 0.0 : SecondaryColumnShare * ((regionNumber) % 3);
                    rowOffset = regionNumber == MainRegion ? SecondaryRowShare * 2 : SecondaryRowShare * Math.Truncate(regionNumber / 3.0);
                    break;
                case FisheyeVisualization.CircleWithEightSecondaries:
                    columnOffset = SecondaryColumnShare * ((regionNumber) % 3);
                    rowOffset = SecondaryRowShare * Math.Truncate(regionNumber / 3.0);
                    break;
                case FisheyeVisualization.LeftCircleWithTwoSecondaries:
                    // Region 1 starts at 0.358 and region 2 at 0.358 + 0.3218 = 0.6798; every
                    // region starts at row 0.
                    columnOffset = regionNumber == MainRegion ? 0.0 : MainColumnShare + (regionNumber - 1) % 2 * SecondaryColumnShare;
                    rowOffset = 0.0;
                    break;
                case FisheyeVisualization.MainwithThreeSecondaries:
                    columnOffset = SecondaryColumnShare * ((regionNumber) % 2);
                    rowOffset = SecondaryRowShare * Math.Truncate(regionNumber / 2.0);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return new Tuple<double, double>(columnOffset, rowOffset);
        }

        public FisheyeVisualization Visualization { get; private set; }

        public int NumberOfRegions { get; private set; }

        /// <summary>
        /// Index of the region that uses the main shares; every other index uses the secondary
        /// shares.
        /// </summary>
        public int MainRegion { get; private set; }

        public bool WarpIsDrawn { get; private set; }

        public bool WarpIsPanoramic { get; private set; }

        /// <summary>
        /// Width of the main region as a fraction of the whole view; the other three shares are
        /// fractions in the same way.
        /// </summary>
        public double MainColumnShare { get; private set; }

        public double MainRowShare { get; private set; }

        public double SecondaryColumnShare { get; private set; }

        public double SecondaryRowShare { get; private set; }

        #region Methods

        /// <summary>
        /// Returns the index of the first region, in index order, whose rectangle contains the
        /// point. Bounds are inclusive, so a point on a shared edge goes to the lower index, and
        /// the point must be in the same 0-to-1 space as the shares. Example: in
        /// MainWithEightSecondaries, (0.5, 0.5) falls only in region 4, which spans 0.333 to 0.666
        /// on both axes.
        /// </summary>
        public int GetRegionByPosition(double xPosition, double yPosition)
        {
            // Builds each region's start and end corners from its offset plus the main or
            // secondary shares, depending on whether the index equals MainRegion.
            var regionDefinition = Enumerable.Range(0, NumberOfRegions).Select(regionNumber =>
            {
                Tuple<double, double> regionOffset = GetRegionOffsetRatio(regionNumber);
                Point regionStart = new Point(regionOffset.Item1, regionOffset.Item2);

                double regionWidthRatio = (MainRegion == regionNumber) ? MainColumnShare : SecondaryColumnShare;
                double regionHeightRatio = (MainRegion == regionNumber) ? MainRowShare : SecondaryRowShare;
                Point regionEnd = new Point(regionStart.X + regionWidthRatio, regionStart.Y + regionHeightRatio);
                return new Tuple<Point, Point, int>(regionStart, regionEnd, regionNumber);
            }).ToList();

            var region = regionDefinition.FirstOrDefault(tuple => tuple.Item1.X <= xPosition && xPosition <= tuple.Item2.X
                                                                             && tuple.Item1.Y <= yPosition && yPosition <= tuple.Item2.Y);

            // A point outside every region yields 0, the same result as a hit in region 0.
            return region?.Item3 ?? 0;
        }
        #endregion
    }
}
