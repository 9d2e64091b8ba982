/*
 * Tracks which level objects cover each grid cell. A three-dimensional array gives every cell a
 * row of slots, and objCount keeps how many slots are filled. Adding takes the first empty slot;
 * when a cell has none, the slot depth doubles for all cells and the add is retried. Removal
 * empties slots and can leave holes that later adds reuse, so readers scan every slot.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Levels {
    public class OccupierMap {
        private const int STARTING_DEPTH = 4;
        private LevelObject[, ,] map;
        private int[,] objCount;

        public OccupierMap(int width, int height) {
            map = new LevelObject[width, height, STARTING_DEPTH];
            objCount = new int[width, height];
        }

        int CurrentDepth {
            get {
                return map.GetLength(2);
            }
        }
        int Width {
            get {
                return map.GetLength(0);
            }
        }
        int Height {
            get {
                return map.GetLength(1);
            }
        }

        public List<LevelObject> ObjectsAt(int x, int y) {
            var result = new List<LevelObject>();
            for (int i = 0; i < CurrentDepth; i++) {
                if (map[x, y, i] != null) {
                    result.Add(map[x, y, i]);
                }
            }
            return result;
        }

        public int CountObjectsAt(int x, int y) {
            return objCount[x, y];
        }

        public void AddObjectAt(int x, int y, LevelObject obj) {
            bool added = false;
            for (int i = 0; !added && i < CurrentDepth; i++) {
                if (map[x, y, i] == null) {
                    map[x, y, i] = obj;
                    objCount[x, y]++;
                    added = true;
                }
            }
            if (!added) {
                IncreaseSize();
                // The retry finds an empty slot because the new depth leaves free slots at every
                // cell. For example, a fifth object at one cell grows the depth from 4 to 8.
                AddObjectAt(x, y, obj);
            }
        }

        public void RemoveObjectAt(int x, int y, LevelObject obj) {
            for (int i = 0; i < CurrentDepth; i++) {
                // Every slot holding obj is emptied and counted down, so an object added more than
                // once at a cell is removed completely.
                if (map[x, y, i] == obj) {
                    map[x, y, i] = null;
                    objCount[x, y]--;
                }
            }
        }

        public void Clear() {
            // Also shrinks the slot depth back to STARTING_DEPTH.
            map = new LevelObject[Width, Height, STARTING_DEPTH];
            objCount = new int[Width, Height];
        }

        private void IncreaseSize() {
            int newSize = CurrentDepth * 2;
            var newArray = new LevelObject[Width, Height, newSize];
            for (int i = 0; i < Width; i++) {
                for (int j = 0; j < Height; j++) {
                    // CurrentDepth still reads the old array here, because map is only swapped
                    // afterwards, so only the existing slots are copied.
                    for (int k = 0; k < CurrentDepth; k++) {
                        newArray[i, j, k] = map[i, j, k];
                    }
                }
            }
            map = newArray;

            Debug.Log("Occupier map size increased to: " + newSize);
        }
    }
}
