/*
 * Defines a diamond-shaped block mask on a square grid of side 2*size+1. Cells at Manhattan
 * distance exactly size from the centre are edges, closer cells are taken and farther cells are
 * empty. Layout rebuilds the mask from Size on every read.
 */
using System;

namespace Assets.Levels {
    public class DiamondLevelObject : LevelObject {
        public DiamondLevelObject(int xCoord, int yCoord, int size, int color, int header)
            : base(xCoord, yCoord, size, color, header) {
        }

        public override BlockState[,] Layout {
            get { return GetObjectLayout(Size); }
        }

        public static BlockState[,] GetObjectLayout(int size) {
            var layout = new BlockState[(size + 1) * 2 - 1, (size + 1) * 2 - 1];
            var midpoint = (layout.GetLength(0) - 1) / 2;

            for (int i = 0; i < layout.GetLength(0); i++) {
                for (int j = 0; j < layout.GetLength(1); j++) {
                    int distanceI = Math.Abs(i - midpoint);
                    int distanceJ = Math.Abs(j - midpoint);

                    // For size 1, the grid is 3 by 3 with midpoint 1. The centre (distance 0) is
                    // Taken, its four neighbours (distance 1) are Edge, and the corners (distance
                    // 2) are Empty.
                    if (distanceI + distanceJ == midpoint) {
                        layout[i, j] = BlockState.Edge;
                    }
                    if (distanceI + distanceJ > midpoint) {
                        layout[i, j] = BlockState.Empty;
                    }
                    if (distanceI + distanceJ < midpoint) {
                        layout[i, j] = BlockState.Taken;
                    }
                }
            }
            return layout;
        }

        public override string ToString() {
            return "{DiamondObject, base: " + base.ToString() + "}";
        }
    }
}
