/*
 * Defines a level object that carries a Fact and whose mask is a disc. Each cell of a square of
 * side 2*size+1 is compared with size by its Euclidean distance from the centre cell (size, size):
 * farther cells are empty, cells at exactly size are edges, closer cells are taken. Layout
 * rebuilds the mask from Size on every read.
 */
using System;

using Assets.FactLib;

namespace Assets.Levels {
    public class FactLevelObject : LevelObject {
        private Fact fact;
        public FactLevelObject(int xCoord, int yCoord, int size, int color, int header, Fact fact)
            : base (xCoord, yCoord, size, color, header) {
                this.fact = fact;
        }

        public Fact Fact {
            get { return fact; }
            set { fact = value; }
        }

        public override BlockState[,] Layout {
            get { return GetObjectLayout(Size); }
        }

        public static BlockState[,] GetObjectLayout(int size) {
            var layout = new BlockState[(size + 1) * 2 - 1, (size + 1) * 2 - 1];

            for (int i = 0; i < layout.GetLength(0); i++) {
                for (int j = 0; j < layout.GetLength(1); j++) {
                    double distanceI = Math.Abs(size - i);
                    double distanceJ = Math.Abs(size - j);
                    double distance = Math.Sqrt(Math.Pow(distanceI, 2) + Math.Pow(distanceJ, 2));
                    if (distance > size) {
                        layout[i, j] = BlockState.Empty;
                    }
                    // Exact equality only holds where the distance comes out a whole number. For
                    // size 2, the four cells straight out from the centre are Edge; (1,1), at
                    // about 1.41, is Taken; and (0,1), at about 2.24, is Empty.
                    if (distance == size) {
                        layout[i, j] = BlockState.Edge;
                    }
                    if (distance < size) {
                        layout[i, j] = BlockState.Taken;
                    }
                }
            }
            return layout;
        }

        public override string ToString() {
            return "{FactLevelObject, fact = " + Fact.ToString() + ", base = " + base.ToString() + "}";
        }
    }
}
