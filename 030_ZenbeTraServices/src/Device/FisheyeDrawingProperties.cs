/*
 * Describes each fisheye view layout as a fixed set of rectangular regions whose positions and
 * sizes are fractions of the whole drawing area. ByVisualization picks the shared preset for a
 * layout, GetMultipliers scales a view size for it, GetRegionOffsetRatio gives each region's
 * top-left corner, and GetRegionByPosition combines those corners with the main or secondary
 * shares to hit-test a point. The constructor and setters are private, so the static presets are
 * the only instances and never change.
 */
using System;
using System.Linq;
using Avalonia;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Device
{
    /// <summary>
    /// Regions are numbered 0 to NumberOfRegions - 1; the one at MainRegion is sized by the main
    /// shares and every other region by the secondary shares.
    /// </summary>
    public class FisheyeDrawingProperties
    {
        public static readonly FisheyeDrawingProperties Original = new FisheyeDrawingProperties(
            FisheyeVisualization.Original, 1, 0, false, false, 1, 1, 0, 0);

        public static readonly FisheyeDrawingProperties MainAndPanorama = new FisheyeDrawingProperties(
            FisheyeVisualization.MainAndPanorama, 2, 1, true, true, 1, 0.289, 1, 0.711);

        public static readonly FisheyeDrawingProperties DoublePanorama = new FisheyeDrawingProperties(
            FisheyeVisualization.DoublePanorama, 2, 0, false, true, 1, 0.5, 1, 0.5);

        /// <summary>
        /// Both "Two Secondaries" presets carry identical numbers, so they lay out and hit-test the
        /// same way; the same holds for the two "Four Secondaries" presets.
        /// </summary>
        public static readonly FisheyeDrawingProperties OriginalWithTwoSecondaries = new FisheyeDrawingProperties(
            FisheyeVisualization.OriginalWithTwoSecondaries, 3, 0, true, false, 0.358, 1, 0.3218, 1);

        public static readonly FisheyeDrawingProperties OriginalWithTwoSecondariesCenter = new FisheyeDrawingProperties(
            FisheyeVisualization.OriginalWithTwoSecondariesCenter, 3, 0, true, false, 0.358, 1, 0.3218, 1);

        public static readonly FisheyeDrawingProperties OriginalWithThreeSecondaries = new FisheyeDrawingProperties(
            FisheyeVisualization.OriginalWithThreeSecondaries, 4, 0, true, false, 0.5, 0.5, 0.5, 0.5);

        public static readonly FisheyeDrawingProperties OriginalWithFourSecondaries = new FisheyeDrawingProperties(
            FisheyeVisualization.OriginalWithFourSecondaries, 5, 0, true, false, 0.359, 1, 0.3205, 0.5);
        
        public static readonly FisheyeDrawingProperties OriginalWithFourSecondariesCenter = new FisheyeDrawingProperties(
            FisheyeVisualization.OriginalWithFourSecondariesCenter, 5, 0, true, false, 0.359, 1, 0.3205, 0.5);

        /// <summary>
        /// Region 6 is the main one here, so regions 0 to 5 fill the grid first and the main region
        /// comes last.
        /// </summary>
        public static readonly FisheyeDrawingProperties SixSecondariesWithPanorama = new FisheyeDrawingProperties(
            FisheyeVisualization.SixSecondariesWithPanorama, 7, 6, true, true, 1, 0.290, 0.333, 0.355);

        /// <summary>
        /// MainRegion 4 is the centre cell of a 3 by 3 grid, and its shares equal the secondary
        /// ones.
        /// </summary>
        public static readonly FisheyeDrawingProperties OriginalWithEightSecondaries = new FisheyeDrawingProperties(
            FisheyeVisualization.OriginalWithEightSecondaries, 9, 4, true, false, 0.333, 0.333, 0.333, 0.333);

        public FisheyeVisualization Visualization { get; private set; }
        /// <summary>
        /// Upper bound on region numbers scanned by GetRegionByPosition.
        /// </summary>
        public int NumberOfRegions { get; private set; }
        /// <summary>
        /// Index of the region sized by MainColumnShare and MainRowShare; offsets for several
        /// layouts branch on it.
        /// </summary>
        public int MainRegion { get; private set; }
        public bool WarpIsDrawn { get; private set; }
        public bool WarpIsPanoramic { get; private set; }
        /// <summary>
        /// Width and height of the main region as a fraction of the whole area, e.g. 1 by 0.289 for
        /// MainAndPanorama.
        /// </summary>
        public double MainColumnShare { get; private set; }
        public double MainRowShare { get; private set; }
        /// <summary>
        /// Width and height of each non-main region in the same fractional units.
        /// </summary>
        public double SecondaryColumnShare { get; private set; }
        public double SecondaryRowShare { get; private set; }

        private FisheyeDrawingProperties(FisheyeVisualization visualization, int numberOfRegions, int mainRegion, bool warpIsDrawn, bool warpIsPanoramic,
            double mainColumnShare, double mainRowShare, double secondaryColumnShare, double secondaryRowShare)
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
        /// Returns one of the shared static presets, not a new object.
        /// </summary>
        public static FisheyeDrawingProperties ByVisualization(FisheyeVisualization visualization)
        {
            switch (visualization)
            {
                case FisheyeVisualization.Original:
                    return Original;

                case FisheyeVisualization.MainAndPanorama:
                    return MainAndPanorama;

                case FisheyeVisualization.DoublePanorama:
                    return DoublePanorama;

                case FisheyeVisualization.OriginalWithThreeSecondaries:
                    return OriginalWithThreeSecondaries;

                case FisheyeVisualization.OriginalWithTwoSecondaries:
                    return OriginalWithTwoSecondaries;
                
                case FisheyeVisualization.OriginalWithTwoSecondariesCenter:
                    return OriginalWithTwoSecondariesCenter;

                case FisheyeVisualization.OriginalWithFourSecondaries:
                    return OriginalWithFourSecondaries;
                
                case FisheyeVisualization.OriginalWithFourSecondariesCenter:
                    return OriginalWithFourSecondariesCenter;
                    
                case FisheyeVisualization.SixSecondariesWithPanorama:
                    return SixSecondariesWithPanorama;
                
                case FisheyeVisualization.OriginalWithEightSecondaries:
                    return OriginalWithEightSecondaries;
                
                // These four grid layouts reuse the eight-secondaries preset, so their
                // Visualization reads OriginalWithEightSecondaries and they get its 3 by 3
                // geometry and multipliers.
                case FisheyeVisualization.OriginalWithThreeTimesThreeSecondaries:
                case FisheyeVisualization.OriginalWithFourTimesFourSecondaries:
                case FisheyeVisualization.OriginalWithTwoTimesFourSecondaries:
                case FisheyeVisualization.OriginalWithTwoTimesTwoSecondaries:
                    return OriginalWithEightSecondaries;

                // Any layout not listed above throws instead of falling back to a default.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Scales width and height by per-layout factors and truncates each to int, e.g.
        /// OriginalWithEightSecondaries with 640 by 480 gives 1920 by 1440, and MainAndPanorama
        /// gives 768 by 480.
        /// </summary>
        public Tuple<int, int> GetMultipliers(int width, int height)
        {
            double columnMultiplier = 1;
            double rowMultiplier = 1;
            
            switch (Visualization)
            {
                case FisheyeVisualization.Original:
                    columnMultiplier = 1;
                    rowMultiplier = 1;
                    break;

                case FisheyeVisualization.MainAndPanorama:
                    columnMultiplier = 1.2;
                    rowMultiplier = 1;
                    break;

                case FisheyeVisualization.DoublePanorama:
                    columnMultiplier = 1.2;
                    rowMultiplier = 1;
                    break;

                case FisheyeVisualization.OriginalWithTwoSecondaries:
                case FisheyeVisualization.OriginalWithTwoSecondariesCenter:
                    columnMultiplier = 1 + 2 * height/width;
                    // Cast to double, so 640 by 480 gives a row factor of about 1.333 and a scaled
                    // height of 640.
                    rowMultiplier = ((double)width)/((double)height);
                    break;
                
                case FisheyeVisualization.OriginalWithThreeSecondaries:
                    columnMultiplier = 2;
                    rowMultiplier = 2;
                    break;

                case FisheyeVisualization.OriginalWithFourSecondaries:
                case FisheyeVisualization.OriginalWithFourSecondariesCenter:
                    columnMultiplier = 2 * height/width + 2;
                    rowMultiplier = 2;
                    break;
                
                case FisheyeVisualization.SixSecondariesWithPanorama:
                    columnMultiplier = 3;
                    rowMultiplier = 3;
                    break;

                case FisheyeVisualization.OriginalWithEightSecondaries:
                    columnMultiplier = 3;
                    rowMultiplier = 3;
                    break;

                // Reached by any layout without a case here, since ByVisualization never produces
                // the four grid values.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return new Tuple<int, int>((int) (width * columnMultiplier), (int) (height * rowMultiplier));
        }

        /// <summary>
        /// Returns (column, row) of the region's top-left corner as fractions of the whole area;
        /// regionNumber is not range-checked, so out-of-range values still produce offsets.
        /// </summary>
        public Tuple<double, double> GetRegionOffsetRatio(int regionNumber)
        {
            double columnOffsetRatio = 0;
            double rowOffsetRatio = 0;
            switch (Visualization)
            {
                case FisheyeVisualization.Original:
                    columnOffsetRatio = 0;
                    rowOffsetRatio = 0;
                    break;

                case FisheyeVisualization.MainAndPanorama:
                    columnOffsetRatio = 0;
                    // With MainRegion 1 and SecondaryRowShare 0.711, region 0 starts at row 0 and
                    // region 1 at row 0.711, so the main strip fills the bottom 0.289.
                    rowOffsetRatio = regionNumber == MainRegion ? SecondaryRowShare * regionNumber : 0;
                    break;

                case FisheyeVisualization.DoublePanorama:
                    columnOffsetRatio = 0;
                    // Stacks two halves: region 0 at row 0 and region 1 at row 0.5.
                    rowOffsetRatio = SecondaryRowShare * regionNumber;
                    break;
                
                case FisheyeVisualization.OriginalWithTwoSecondaries:
                case FisheyeVisualization.OriginalWithTwoSecondariesCenter:
                    // Main region 0 sits at the left; region 1 starts at column 0.358 and region 2
                    // at 0.358 + 0.3218 = 0.6798.
                    columnOffsetRatio = regionNumber == MainRegion ? 0 : MainColumnShare + ((regionNumber - 1) % 2) * SecondaryColumnShare;
                    rowOffsetRatio = 0;
                    break;

                case FisheyeVisualization.OriginalWithThreeSecondaries:
                    // A 2 by 2 grid filled row by row: region 3 gives column 0.5 and row 0.5.
                    columnOffsetRatio = SecondaryColumnShare * (regionNumber % 2);
                    rowOffsetRatio = SecondaryRowShare * Math.Truncate(regionNumber / 2.0);
                    break;
                
                case FisheyeVisualization.OriginalWithFourSecondaries:
                case FisheyeVisualization.OriginalWithFourSecondariesCenter:
                    // Odd regions take the column just right of the main region and even ones the
                    // next column: region 1 is at (0.359, 0), region 2 at (0.6795, 0), region 3 at
                    // (0.359, 0.5) and region 4 at (0.6795, 0.5).
                    columnOffsetRatio = regionNumber == MainRegion ? 0 : ((regionNumber % 2) == 0 ? MainColumnShare + SecondaryColumnShare : MainColumnShare);
                    rowOffsetRatio = regionNumber == MainRegion ? 0 : SecondaryRowShare * Math.Truncate((regionNumber - 1) / 2.0);
                    break;

                case FisheyeVisualization.SixSecondariesWithPanorama:
                    // Regions 0 to 5 form a 3 by 2 grid with 0.333 column and 0.355 row steps; the
                    // main region 6 starts at row 0.71 and spans the full width.
                    columnOffsetRatio = regionNumber == MainRegion ? 0 : SecondaryColumnShare * (regionNumber % 3);
                    rowOffsetRatio = regionNumber == MainRegion ? SecondaryRowShare * 2 : SecondaryRowShare * Math.Truncate(regionNumber / 3.0);
                    break;

                case FisheyeVisualization.OriginalWithEightSecondaries:
                    // Row-major 3 by 3 grid: region 5 gives column 0.666 and row 0.333.
                    columnOffsetRatio = SecondaryColumnShare * (regionNumber % 3);
                    rowOffsetRatio = SecondaryRowShare * Math.Truncate(regionNumber / 3.0);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            return new Tuple<double, double>(columnOffsetRatio, rowOffsetRatio);
        }

        /// <summary>
        /// The position must be in the same fractional units as the offsets, not pixels.
        /// </summary>
        public int GetRegionByPosition(double xPosition, double yPosition)
        {
            // Builds every region's rectangle from its offset plus the main or secondary shares
            // before any test is made.
            var region = Enumerable.Range(0, NumberOfRegions)
                .Select(regionNumber =>
                {
                    var offset = GetRegionOffsetRatio(regionNumber);
                    var topLeft = new Point(offset.Item1, offset.Item2);
                    
                    var widthShare = MainRegion == regionNumber ? MainColumnShare : SecondaryColumnShare;
                    var heightShare = MainRegion == regionNumber ? MainRowShare : SecondaryRowShare;

                    var bottomRight = new Point(topLeft.X + widthShare, topLeft.Y + heightShare);
                    
                    return new Tuple<Point, Point, int>(topLeft, bottomRight, regionNumber);
                })
                .ToList()
                .FirstOrDefault(tuple => tuple.Item1.X <= xPosition && xPosition <= tuple.Item2.X && tuple.Item1.Y <= yPosition && yPosition <= tuple.Item2.Y);

            // A point outside every region falls back to region 0, the same result as a hit on
            // region 0.
            return region?.Item3 ?? 0;
        }
    }
}
