/*
 * Holds a mutable integer X and Y position.
 */
namespace Assets.Levels {
    public class Coordinate {
        public Coordinate(int x, int y) {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }
}
