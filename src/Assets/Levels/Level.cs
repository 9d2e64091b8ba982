/*
 * Keeps one level's grid state: a block-state map, a per-cell occupier map and the list of placed
 * objects, which AddObject and RemoveObject keep in step. Placement queries go through
 * LevelHelper, which checks an object's mask against the header layout and the current block
 * states, passing header 0. AddFact and AddDiamond narrow candidate positions to valid ones, pick
 * one at random and place a new object there. AddFact also draws a fact using the chosen header's
 * name and records it along with the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.FactLib;

using UnityEngine;

namespace Assets.Levels {
    public class Level {
        /// <summary>
        /// Maps header numbers to names. AddFact looks up the chosen position's header here, so
        /// every header a valid position can report needs an entry.
        /// </summary>
        private Dictionary<int, string> headers;
        private List<LevelObject> levelObjects;
        /// <summary>
        /// Indexed [x, y] with width as the first dimension; every placement and removal repaints
        /// it.
        /// </summary>
        private BlockState[,] blockStates;
        private int[,] headerLayout;
        private OccupierMap occupierMap;
        private int width;
        private int height;
        private LevelToFactSpaceLinker factLinker;
        private FactSpace factGenerator;
        /// <summary>
        /// Headers that have already received a fact; AddFact prefers positions whose header is not
        /// in this set.
        /// </summary>
        private HashSet<int> usedFactHeaders;
        private List<Fact> allPastFacts;

        public Level(int width, int height, Dictionary<int, string> headers,
            int[,] headerLayout, FactSpace fs, LevelToFactSpaceLinker linker) {

            this.width = width;
            this.height = height;
            this.blockStates = new BlockState[width, height];
            this.occupierMap = new OccupierMap(width, height);
            this.levelObjects = new List<LevelObject>();
            this.allPastFacts = new List<Fact>();

            this.headerLayout = headerLayout;
            this.headers = headers;

            this.usedFactHeaders = new HashSet<int>();

            this.factLinker = linker;
            this.factGenerator = fs;

            // Header 0 cells start out as edges before any object is placed.
            LevelHelper.FillHeader(blockStates, this.headerLayout, 0, BlockState.Edge);
        }

        public int Width {
            get { return width; }
        }

        public int Height {
            get { return height; }
        }

        public List<LevelObject> Objects {
            // Returns a new list, so changing it leaves the level's own list untouched; the
            // objects themselves are shared.
            get { return new List<LevelObject>(levelObjects); }
        }

        public Fact[] PastFacts {
            get { return allPastFacts.ToArray(); }
        }

        public void AddObject(LevelObject obj) {
            var objLayout = obj.Layout;
            // The fit check runs before any state changes, so an object that does not fit leaves
            // the list and both maps as they were.
            if (!LevelHelper.ObjectFitsAt(obj.XCoord, obj.YCoord, objLayout,
                                            headerLayout, blockStates)) {
                throw new Exception("The object doesn't fit here!");
            }

            this.levelObjects.Add(obj);

            // Both maps are painted from the same layout, read once, which keeps them in step with
            // the object list.
            LevelHelper.PaintBlockMap(obj.XCoord, obj.YCoord, objLayout, blockStates);
            LevelHelper.PaintOccupierMap(obj, occupierMap, objLayout);
        }

        public void RemoveObject(LevelObject obj) {
            levelObjects.Remove(obj);

            var objLayout = obj.Layout;
            LevelHelper.ClearOccupierMap(obj, occupierMap, blockStates, objLayout);
            LevelHelper.ClearBlockMap(obj, occupierMap, blockStates, objLayout);
            // Header 0 cells under the object's square were cleared too; they are edges again.
            LevelHelper.FillHeader(blockStates, this.headerLayout, 0, BlockState.Edge);
        }

        public IEnumerable<DetailedCoordinate> GetValidCoordinates(LevelObject lvlObj) {
            var objLayout = lvlObj.Layout;
            return GetValidCoordinates(objLayout);
        }

        public IEnumerable<DetailedCoordinate> GetValidCoordinates(BlockState[,] map) {
            // Searches the whole level with header 0; the overloads below limit the search to the
            // given coordinates.
            return LevelHelper.FindValidPlaces(headerLayout, this.blockStates, map, 0);
        }

        public IEnumerable<DetailedCoordinate> GetValidCoordinates(LevelObject lvlObj, IEnumerable<Coordinate> potentialCoordinates) {
            var objLayout = lvlObj.Layout;
            return GetValidCoordinates(objLayout, potentialCoordinates);
        }

        public IEnumerable<DetailedCoordinate> GetValidCoordinates(BlockState[,] map, IEnumerable<Coordinate> potentialCoordinates) {
            return LevelHelper.FindValidPlaces(headerLayout, this.blockStates, map, 0, potentialCoordinates);
        }

        public double EmptySpace() {
            return LevelHelper.CountEmptySpace(blockStates);
        }

        // ---- Add different kinds of level objects

        public FactLevelObject AddFact(int size, IEnumerable<DetailedCoordinate> potentialPositions,
                                        bool allowDoubles = false) {

            var clearPositions = new List<DetailedCoordinate>();
            foreach (var co in potentialPositions) {
                bool neighbourhoodTaken = false;
                foreach (var other in from v in levelObjects where v is FactLevelObject select v as FactLevelObject) {
                    // Flags the position if its range, widened by size plus one horizontally and
                    // by both objects' extents vertically, overlaps this fact object's boundaries.
                    // Because |= keeps a true value, one hit is enough.
                    neighbourhoodTaken |=
                        co.X + size + 1 >= other.LeftBoundary &&
                        co.X - size - 1 <= other.RightBoundary &&
                        co.Y - size <= other.TopBoundary + (2 * (other.Size + 1) - 1) &&
                        !(co.Y + ((2 * (size + 1) - 1)) < other.BottomBoundary - other.Size);
                }

                // Only positions near no fact object are kept, and with no fact objects yet every
                // position is kept.
                if (!neighbourhoodTaken) {
                    clearPositions.Add(co);
                }
            }
            potentialPositions = clearPositions;

            // The remaining positions are then checked against the fact's disc mask, which yields
            // coordinates that carry each position's header.
            potentialPositions = GetValidCoordinates(FactLevelObject.GetObjectLayout(size),
                potentialPositions.OfType<Coordinate>());
            if (!potentialPositions.Any()){
                Debug.Log("Can't place this fact!");
                return null;
            }

            // Check if we've used this header (=dimension) before
            var potentialNewHeaders = from f in potentialPositions
                                      where allowDoubles ||
                                        !usedFactHeaders.Contains(f.Header)
                                      select f;
            // If every candidate header has been used before, a repeat is allowed instead of
            // failing.
            if (!potentialNewHeaders.Any()) {
                potentialNewHeaders = potentialPositions.ToList();
            }

            // Pick a random coordinate/header and fetch a fact from our generator
            var chosen = potentialNewHeaders.Skip(UnityEngine.Random.Range(0, potentialNewHeaders.Count())).Take(1).First();
            // The header's name selects dimension preferences, and these steer the random fact
            // that is drawn.
            var dimPref = factLinker.FindPreferencesForHeader(headers[chosen.Header]);
            var fact = factGenerator.GetRandomFact(dimPref);
            
            // Add it to the level
            var newFact = new FactLevelObject(chosen.X, chosen.Y, size, chosen.Header, chosen.Header, fact);
            // AddObject checks the fit again and throws on failure, so the header and the fact are
            // recorded only after a successful placement.
            AddObject(newFact);

            usedFactHeaders.Add(newFact.Header);
            allPastFacts.Add(fact);

            return newFact;
        }

        public DiamondLevelObject AddDiamond(int size,
            IEnumerable<DetailedCoordinate> potentialPositions) {

            potentialPositions = GetValidCoordinates(DiamondLevelObject.GetObjectLayout(size),
                potentialPositions.OfType<Coordinate>());
            if (!potentialPositions.Any()) {
                return null;
            }

            // Find best option based on touching the edge
            var bestEdgeCount = potentialPositions.Max(e => e.OverlappingEdgeCount);
            // Keeps only the positions touching the most edge cells. For example, counts 0, 3 and
            // 3 keep the two positions with 3.
            var topOptions = from e in potentialPositions
                             where e.OverlappingEdgeCount == bestEdgeCount
                             select e;

            // Pick one at random
            var chosen = topOptions.Skip(UnityEngine.Random.Range(0, topOptions.Count())).First();

            // Add it to the level
            var newDiamond = new DiamondLevelObject(chosen.X, chosen.Y, size, chosen.Header, chosen.Header);
            // The chosen header doubles as the colour, as it does for facts.
            this.AddObject(newDiamond);

            return newDiamond;
        }

        public string NiceBlockMap() {
            return BlockStateHelper.GetMapString(blockStates);
        }

        public override string ToString() {
            // Each object's text goes on its own line, inside braces.
            return "{Level: "+string.Join(Environment.NewLine, levelObjects.Select(l => l.ToString()).ToArray())+"}";
        }
    }
}
