/*
 * Extends a position with Quality, Header and OverlappingEdgeCount. Each chained constructor sets
 * one more of these, and any it skips stays zero. Level ranks diamond positions by
 * OverlappingEdgeCount and reads Header when choosing headers.
 */
namespace Assets.Levels {
    public class DetailedCoordinate : Coordinate {
        public DetailedCoordinate(int x, int y, int quality) : base(x, y) {
            Quality = quality;
        }

        public DetailedCoordinate(int x, int y, int quality, int header)
            : this(x, y, quality) {
            Header = header;
        }

        public DetailedCoordinate(int x, int y, int quality, int header,
            int overlappingEdgeCount) : this(x, y, quality, header) {
            OverlappingEdgeCount = overlappingEdgeCount;
        }

        public int Quality { get; set; }

        public int Header { get; set; }

        public int OverlappingEdgeCount { get; set; }
    }
}
