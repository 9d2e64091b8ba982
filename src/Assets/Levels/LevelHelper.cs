/*
 * Builds a playable Level from a CSV layout asset and fills it with facts and diamonds. ReadFile
 * splits the text into header lines, which map an integer id to a text, and map lines, which
 * become a grid of those ids indexed [column, row]. The private GenerateLevel wraps the grid,
 * headers, fact space and linker in a Level, then places facts first and diamonds after. The
 * public helpers share one convention: a layout array is centred on a grid cell by offsetting each
 * layout cell by (length - 1) / 2, so fit tests, painting and clearing all address the same cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FactLib;
using UnityEngine;

namespace Assets.Levels
{
    public class LevelHelper
    {
        /// <summary>
        /// Edge length handed to FactLevelObject.GetObjectLayout and Level.AddFact for each fact
        /// placed here.
        /// </summary>
        public const int FACT_SIZE = 3;
        /// <summary>
        /// Upper bound on facts per level; fewer are placed when candidate positions run out.
        /// </summary>
        const int FACT_COUNT = 3;

        /// <summary>
        /// Parsed layout asset: Headers maps a header id to its text, and Map[column, row] holds
        /// the header id of each cell.
        /// </summary>
        struct LevelFile
        {
            public Dictionary<int, string> Headers { get; set; }
            public int[,] Map { get; set; }
        }

        /// <summary>
        /// Relative weights for diamond sizes 1 to 4, read in order by the size draw in
        /// FillWithDiamonds; they sum to 1, and the array length sets how many sizes are prepared.
        /// </summary>
        private static double[] DIAMOND_FILLRATE = new double[]{0.48, 0.5, 0.01, 0.01};

        //If asset does not exist throw exception
        public static Level GenerateLevel(string levelLayoutAsset, string factSpaceAsset, string levelLayoutFactSpaceLinkAsset)
        {
            var source = Resources.Load(levelLayoutAsset) as TextAsset;
            if (source == null)
            {
                throw new Exception("The asset was not found or is not the correct format");
            }

            var levelFile = ReadFile(source);
            var factSpace = new FactSpace(factSpaceAsset);
            // Here the header-to-dimension links come from their own CSV asset, unlike the
            // overload below.
            var link = new LevelToFactSpaceLinker(levelLayoutFactSpaceLinkAsset);

            return GenerateLevel(levelFile, factSpace, link);
        }

        /// <summary>
        /// Same as the overload above, except that the linker is built from a preference profile
        /// and links every header text of the layout to every preference value.
        /// </summary>
        public static Level GenerateLevel(string levelLayoutAsset, string factSpaceAsset, PreferenceProfile prefs)
        {
            var source = Resources.Load(levelLayoutAsset) as TextAsset;
            if (source == null)
            {
                throw new Exception("The asset was not found or is not the correct format");
            }

            var levelFile = ReadFile(source);
            var factSpace = new FactSpace(factSpaceAsset);
            // Only the header texts reach the linker, in the dictionary's enumeration order; the
            // ids are left out.
            var link = new LevelToFactSpaceLinker(prefs, levelFile.Headers.Select(h => h.Value).ToArray());

            return GenerateLevel(levelFile, factSpace, link);
        }


        #region Generation

        //Read a levelFile from the given textasset: header lines and map lines
        private static LevelFile ReadFile(TextAsset source)
        {
            int rowIndex = 0;

            var levelFile = new LevelFile();
            levelFile.Headers = new Dictionary<int, string>();
            // Only '\n' is split on, so a trailing '\r' stays on the last field. Blank lines, such
            // as the one after a final newline, are skipped and count as no map row.
            var csvLines = source.text.Split('\n');

            foreach (var line in csvLines)
            {
                var words = line.Split(',');
                if (line.Trim().Length == 0) continue;
                // A header line is recognised only when its first field is exactly "h" with its
                // quotes; for example "h","2","Forest" gives id 2 and text Forest.
                if (words[0] == "\"h\"")
                {
                    var head = ParseHeader(words);
                    levelFile.Headers.Add(head.Key, head.Value);
                }
                else
                {
                    // Sized when the first map line is met: width is that line's field count, and
                    // height is the non-blank line count minus the headers read so far, so header
                    // lines must come before the map. Example: one header line, then 1,1,2 and
                    // 1,2,2 with a final newline, gives a 3 by 2 map.
                    if (levelFile.Map == null)
                    {
                        levelFile.Map =
                            new int[words.Length, csvLines.Count(l => l.Trim().Length > 0) - levelFile.Headers.Count()];
                    }

                    for (int i = 0; i < words.Length; i++)
                    {
                        // int.Parse accepts the trailing '\r' as whitespace but throws
                        // FormatException on a non-numeric cell. A row longer than the first
                        // throws IndexOutOfRangeException, and a shorter one leaves its remaining
                        // cells at 0.
                        levelFile.Map[i, rowIndex] = int.Parse(words[i]);
                    }

                    rowIndex++;
                }
            }
            return levelFile;
        }

        //Parse a header: add it to a dictionary with  index = intHeader.key, textLine = headerValue
        private static KeyValuePair<int, string> ParseHeader(string[] words)
        {
            var index = int.Parse(words[1].Replace("\"", string.Empty));
            // Because the line was split on every comma, a header text that contains a comma keeps
            // only the part before it.
            var text = words[2].Replace("\"", string.Empty);

            return new KeyValuePair<int, string>(index, text);
        }

        private static Level GenerateLevel(LevelFile levelFile, FactSpace factSpace, LevelToFactSpaceLinker link)
        {
            var lvl = new Level(levelFile.Map.GetLength(0), levelFile.Map.GetLength(1),
                levelFile.Headers, levelFile.Map, factSpace, link);

            // Facts go in before diamonds, so the diamond fit searches run on a level that already
            // holds the facts.
            AddFacts(lvl);
            FillWithDiamonds(lvl);

            return lvl;
        }

        private static void AddFacts(Level lvl)
        {
            var factLayout = FactLevelObject.GetObjectLayout(FACT_SIZE);
            var possibleFacts = lvl.GetValidCoordinates(factLayout);

            // The bound is re-evaluated on each pass against the refreshed candidates. Example:
            // with 5 candidates at the start and only 1 left after the first fact, i = 1 meets
            // min(3, 1) = 1 and the loop stops after one fact.
            for(int i = 0; i < Math.Min(FACT_COUNT, possibleFacts.Count()); i++)
            {
                lvl.AddFact(FACT_SIZE, possibleFacts, false);
                possibleFacts = lvl.GetValidCoordinates(factLayout, possibleFacts.OfType<Coordinate>());
            }
        }

        private static void FillWithDiamonds(Level lvl)
        {
            var diamondSizes = DIAMOND_FILLRATE.Length;
            var diamondCoords = new Dictionary<int, IEnumerable<DetailedCoordinate>>();

            var diamondMaps = new Dictionary<int, BlockState[,]>();

            // Two interleaved lattices, each covering every second column and shifted by one
            // column on odd rows. Example: row 0 gives odd x = 0, 2, 4 and even x = 1, 3, 5; row 1
            // gives odd x = -1, 1, 3 and even x = 0, 2, 4. Positions can therefore lie one column
            // outside the grid.
            var oddCoords = new List<Coordinate>();
            var evenCoords = new List<Coordinate>();
            for (int w = 0; w < lvl.Width; w += 2)
            {
                for (int h = 0; h < lvl.Height; h++)
                {
                    oddCoords.Add(new Coordinate(w-(h%2), h));
                    evenCoords.Add(new Coordinate((w + 1) - (h%2), h));
                }
            }

            //Fill out the maps and the valid places for each type of diamond level object.
            for (int i = 1; i <= diamondSizes; i++)
            {
                diamondMaps.Add(i, DiamondLevelObject.GetObjectLayout(i));
                // Odd sizes (1 and 3) search evenCoords, and even sizes (2 and 4) search
                // oddCoords.
                diamondCoords.Add(i, lvl.GetValidCoordinates(diamondMaps[i], i % 2 == 1 ? evenCoords : oddCoords));
            }

            //First add all the pip diamonds
            while (diamondCoords[1].Any())
            {
                // Picks a size by walking the weights from size 1 upward until the cumulative sum
                // reaches the draw. For example, a draw of 0.7 passes 0.48 and stops at 0.98,
                // which gives size 2; a draw of 0 still takes the first weight, size 1.
                var randomNr = UnityEngine.Random.Range(0f, 1f);
                var number = 0.0;
                var diamondIndex = 0;
                while (number < randomNr || diamondIndex == 0)
                {
                    // The index is incremented after the lookup, so on exit it equals the 1-based
                    // size whose weight was added last.
                    number += DIAMOND_FILLRATE[diamondIndex++];
                }
                // Falls back to the next smaller size that still has candidates. The outer loop
                // runs only while size 1 has candidates, so this stops at 1 at the latest; for
                // example, a draw of 4 with no size-4 or size-3 positions left moves on to size 2.
                while (!diamondCoords[diamondIndex].Any())
                {
                    diamondIndex--;
                }

                var placedDiamond = lvl.AddDiamond(diamondIndex, diamondCoords[diamondIndex]);
                if (placedDiamond == null)
                {
                    //There we no valid places for this diamond. Remove it from the list (to avoid an infinite loop)
                    diamondCoords[diamondIndex] = new List<DetailedCoordinate>();
                }

                diamondCoords[diamondIndex] = lvl.GetValidCoordinates(diamondMaps[diamondIndex], diamondCoords[diamondIndex].OfType<Coordinate>());

                // The size-1 list decides when the outer loop ends, so it is refreshed after a
                // larger diamond too; when size 1 itself was placed, the line above already
                // refreshed it. Lists for sizes that were not drawn keep their older positions
                // until those sizes are drawn.
                if (diamondIndex != 1)
                {
                    diamondCoords[1] = lvl.GetValidCoordinates(diamondMaps[1], diamondCoords[1].OfType<Coordinate>());
                }
            }

            //Add the remaining pip diamonds
            var remainingPipDiamonds = lvl.GetValidCoordinates(diamondMaps[1], oddCoords);
            // This pass searches oddCoords, the lattice size 1 did not use above, and repeats
            // until no size-1 position is left there.
            while (remainingPipDiamonds.Any())
            {
                lvl.AddDiamond(1, remainingPipDiamonds);
                remainingPipDiamonds = lvl.GetValidCoordinates(diamondMaps[1], remainingPipDiamonds.OfType<Coordinate>());
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Scans every centre that keeps the layout inside the grid and keeps each one where the
        /// layout fits and enough grid cells under its Taken cells share the centre cell's header
        /// id. A position passes when the match count is at least the Taken count minus
        /// maxOverflow; for example, 5 Taken cells with maxOverflow 1 need 4 matches. Each result
        /// also records how many Edge layout cells lie on Edge grid cells.
        /// </summary>
        public static IEnumerable<DetailedCoordinate> FindValidPlaces(int[,] lvl, BlockState[,] blockStates, BlockState[,] objMap, int maxOverflow)
        {
            var halfLengthSize = (objMap.GetLength(0) - 1)/2;
            var halfHeightSize = (objMap.GetLength(1) - 1) / 2;
            var objHeaderSize = headerSize(objMap);
            var headers = new int [objHeaderSize];
            // Sized to the non-Empty layout cells; only Edge cells write it, and unwritten slots
            // stay false, so counting true entries gives the edge contacts.
            var touches = new bool[objMap.GetLength(0)*objMap.GetLength(1) - CountBlocks(objMap, BlockState.Empty)];

            var usefulCoords = new List<DetailedCoordinate>();

            int curHeader;
            int matchingHeaders = 0;

            for (int i = halfLengthSize; i < lvl.GetLength(0) - halfLengthSize; i++)
            {
                for (int j = halfHeightSize; j < lvl.GetLength(1) - halfHeightSize; j++)
                {
                    curHeader = lvl[i, j];
                    // headers and touches are reused for every position but read only after a full
                    // fit, when ObjectFitsAt has overwritten every slot in use, so earlier
                    // positions do not leak into the counts.
                    if (ObjectFitsAt(i, j, objMap, lvl, blockStates, headers, touches))
                    {
                        matchingHeaders = headers.Count(h => h == curHeader);
                        if (matchingHeaders >= objHeaderSize - maxOverflow)
                        {
                            var touchCounter = touches.Count(e => e);
                            usefulCoords.Add(new DetailedCoordinate(i, j, matchingHeaders, curHeader , touchCounter));
                        }
                    }
                }
            }
            return usefulCoords;
        }

        //Faster method which only looks at the supplied coordinates
        public static IEnumerable<DetailedCoordinate> FindValidPlaces(int[,] lvl,
            BlockState[,] blockStates, BlockState[,] objMap, int maxOverflow, IEnumerable<Coordinate> coords)
        {
            var objHeaderSize = headerSize(objMap);
            var headers = new int[objHeaderSize];

            var usefulCoords = new List<DetailedCoordinate>();

            int curHeader;
            int matchingHeaders = 0;

            foreach (var coord in coords)
            {
                var i = coord.X;
                var j = coord.Y;

                // Positions outside the grid are dropped before lvl is indexed; positions inside
                // it but too close to an edge are rejected by ObjectFitsAt.
                if(i < 0 || i > lvl.GetLength(0) - 1 || j < 0 || j > lvl.GetLength(1) - 1)
                    continue;

                curHeader = lvl[i, j];
                if (ObjectFitsAt(i, j, objMap, lvl, blockStates, headers))
                {
                    matchingHeaders = headers.Count(h => h == curHeader);
                    if (matchingHeaders >= objHeaderSize - maxOverflow)
                    {
                        usefulCoords.Add(new DetailedCoordinate(i, j, matchingHeaders, curHeader));
                    }
                }
            }
            return usefulCoords;
        }

        /// <summary>
        /// Tests one centre: the layout must lie inside the grid, the centre cell must not be
        /// Taken, and every layout cell must pass BlockStateHelper.FitTogether with the grid cell
        /// under it, with the first failure returning false. When given, headers gets the grid
        /// header id under each Taken layout cell, and edgeTouch gets a flag for each Edge layout
        /// cell, in scan order (i outer, j inner); headers needs at least headerSize(objMap) slots.
        /// </summary>
        public static bool ObjectFitsAt(int x, int y, BlockState[,] objMap, int[,] lvl, BlockState[,] blockStates,
            int[] headers = null, bool[] edgeTouch = null)
        {
            var halfLengthSize = (objMap.GetLength(0) - 1) / 2;
            var halfHeightSize = (objMap.GetLength(1) - 1) / 2;

            // Object is too close to the edge
            if (x < halfLengthSize || x > lvl.GetLength(0) - halfLengthSize - 1 ||
                y < halfHeightSize || y > lvl.GetLength(1) - halfHeightSize - 1)
                return false;

            if (blockStates[x, y] == BlockState.Taken)
            {
                return false;
            }

            var blockIndex = 0;
            var touchIndex = 0;
            for (int i = 0; i < objMap.GetLength(0); i++)
            {
                for (int j = 0; j < objMap.GetLength(1); j++)
                {
                    // Example: a 3 by 3 layout centred at (5, 4) covers grid x 4 to 6 and y 3 to
                    // 5.
                    var x1 = x - halfLengthSize + i;
                    var y1 = y - halfHeightSize + j;
                    if (BlockStateHelper.FitTogether(objMap[i, j], blockStates[x1, y1]))
                    {
                        if (headers != null)
                        {
                            if (objMap[i, j] == BlockState.Taken)
                            {
                                headers[blockIndex++] = lvl[x1, y1];
                            }
                        }
                        if (edgeTouch != null)
                        {
                            if (objMap[i, j] == BlockState.Edge)
                            {
                                edgeTouch[touchIndex++] = (objMap[i, j] == BlockState.Edge &&
                                                           blockStates[x1, y1] == BlockState.Edge);
                            }
                        }
                        
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static int headerSize(BlockState[,]  objMap)
        {
            var count = 0;
            for (int i = 0; i < objMap.GetLength(0); i++)
            {
                for (int j = 0; j < objMap.GetLength(1); j++)
                {
                    count += objMap[i, j] == BlockState.Taken ? 1 : 0;
                }
            }

            return count;
        }

        public static int CountBlocks(BlockState[,] objMap, BlockState type)
        {
            var count = 0;
            for (int i = 0; i < objMap.GetLength(0); i++)
            {
                for (int j = 0; j < objMap.GetLength(1); j++)
                {
                    count += (objMap[i, j] == type ? 1 : 0);
                }
            }

            return count;
        }

        /// <summary>
        /// Sets the state of every cell whose header id equals header; it loops over blockStates'
        /// size, so level must be at least that large.
        /// </summary>
        public static void FillHeader(BlockState[,] blockStates, int[,]level, int header, BlockState targetBlockState)
        {
            for (int i = 0; i < blockStates.GetLength(0); i++)
            {
                for (int j = 0; j < blockStates.GetLength(1); j++)
                {
                    if (level[i, j] == header)
                    {
                        blockStates[i, j] = targetBlockState;
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the total cell count and subtracts BlockStateHelper.SpaceTaken for each
        /// cell.
        /// </summary>
        public static double CountEmptySpace(BlockState[,] blockStates)
        {
            double count = blockStates.GetLength(0) * blockStates.GetLength(1);
            for (int i = 0; i < blockStates.GetLength(0); i++)
            {
                for (int j = 0; j < blockStates.GetLength(1); j++)
                {
                    count -= BlockStateHelper.SpaceTaken(blockStates[i, j]);
                }
            }

            return count;
        }

        /// <summary>
        /// Merges every layout cell, Empty ones included, into the grid around (x, y) with
        /// BlockStateHelper.Add. There is no bounds check, so a centre that ObjectFitsAt would
        /// reject can index outside blockStates and throw.
        /// </summary>
        public static void PaintBlockMap(int x, int y, BlockState[,] objMap, BlockState[,] blockStates)
        {
            var xMin = (objMap.GetLength(0) - 1)/2;
            var yMin = (objMap.GetLength(1) - 1)/2;

            for(int i = 0; i< objMap.GetLength(0); i++)
            {
                for (int j = 0; j < objMap.GetLength(1); j++)
                {
                    var x1 = x - xMin + i;
                    var y1 = y - yMin + j;
                    blockStates[x1, y1] = BlockStateHelper.Add(blockStates[x1, y1], objMap[i, j]);
                }
            }
        }

        /// <summary>
        /// Registers obj at each non-Empty layout cell around its own coordinates, using obj.Layout
        /// unless another layout is given.
        /// </summary>
        public static void PaintOccupierMap(LevelObject obj, OccupierMap occupierMap, BlockState[,] objMap = null)
        {
            if (objMap == null) objMap = obj.Layout;

            var xMin = (objMap.GetLength(0) - 1) / 2;
            var yMin = (objMap.GetLength(1) - 1) / 2;

            for (int i = 0; i < objMap.GetLength(0); i++)
            {
                for (int j = 0; j < objMap.GetLength(1); j++)
                {
                    var x = obj.XCoord - xMin + i;
                    var y = obj.YCoord - yMin + j;
                    if (objMap[i, j] != BlockState.Empty)
                    {
                        occupierMap.AddObjectAt(x, y, obj);
                    }
                }
            }
        }

        public static void ClearOccupierMap(LevelObject obj, OccupierMap occupierMap, BlockState[,] blockStates, BlockState[,] objMap = null)
        {
            if(objMap == null) objMap = obj.Layout;

            var xMin = (objMap.GetLength(0) - 1) / 2;
            var yMin = (objMap.GetLength(1) - 1) / 2;

            for (int i = 0; i < objMap.GetLength(0); i++)
            {
                for (int j = 0; j < objMap.GetLength(1); j++)
                {
                    var x = obj.XCoord - xMin + i;
                    var y = obj.YCoord - yMin + j;
                    if(objMap[i, j]!= BlockState.Empty)
                    {
                        occupierMap.RemoveObjectAt(x, y, obj);
                    }
                }
            }
        }

        /// <summary>
        /// Empties each grid cell under the layout, Empty layout cells included, wherever the
        /// occupier map reports zero objects. obj must already be removed from that map, as
        /// ClearOccupierMap does, or its own entries keep its cells from clearing; cells that
        /// another object still occupies keep their state.
        /// </summary>
        public static void ClearBlockMap(LevelObject obj, OccupierMap updatedOccupierMap, BlockState[,] blockStates, BlockState[,] objMap = null)
        {
            if (objMap == null) objMap = obj.Layout;

            var xMin = (objMap.GetLength(0) - 1) / 2;
            var yMin = (objMap.GetLength(1) - 1) / 2;

            for (int i = 0; i < objMap.GetLength(0); i++)
            {
                for (int j = 0; j < objMap.GetLength(1); j++)
                {
                    var x = obj.XCoord - xMin + i;
                    var y = obj.YCoord - yMin + j;
                    if (updatedOccupierMap.CountObjectsAt(x, y) == 0)
                    {
                        blockStates[x, y] = BlockState.Empty;
                    }
                }
            }
        }

        #endregion
    }
}
