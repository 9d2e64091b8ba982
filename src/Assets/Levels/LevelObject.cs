/*
 * Abstract base for objects placed on a level grid. Position and size are fixed at construction,
 * header and color can be changed later, and each subclass supplies its layout of block states.
 */
using UnityEngine;

namespace Assets.Levels
{
    public abstract class LevelObject
    {
        private readonly int size;
        private int header;
        private readonly int xCoord;
        private readonly int yCoord;

        private int color;

        public abstract BlockState[,] Layout { get; }

        public LevelObject(int xCoord, int yCoord, int size, int color, int header)
        {
            this.xCoord = xCoord;
            this.yCoord = yCoord;
            this.size = size;
            this.color = color;
            this.header = header;
        }

        public int Size { get { return size; } }
        public int Header { get { return header; } set { header = value; } }
        public int XCoord { get { return xCoord; } }
        public int YCoord { get { return yCoord; } }
        public int Color { get { return color; } set { color = value; } }

        /// <summary>
        /// Boundaries extend Size cells from the centre, with y growing toward the top; for
        /// example, x 5, y 2 and Size 2 give left 3, right 7, top 4 and bottom 0.
        /// </summary>
        public virtual int LeftBoundary { get { return xCoord - Size; } }
        public virtual int RightBoundary { get { return xCoord + Size; } }
        public virtual int TopBoundary { get { return yCoord + Size; } }
        public virtual int BottomBoundary { get { return yCoord - Size; } }

        public override string ToString()
        {
            return "{LevelObject at (" + XCoord + ", " + YCoord + ")" + "with header: " + header + "}";
        }
    }
}
