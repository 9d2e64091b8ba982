/*
 * Combines, measures and prints block states through their integer values, so the numeric order of
 * the BlockState members decides every result here.
 */
using System;
using System.Linq;

namespace Assets.Levels {
    public class BlockStateHelper {
        /// <summary>
        /// Two states share a cell only when their integer values add up to at most 2. For example,
        /// values 1 and 1 fit, but 2 and 1 do not.
        /// </summary>
        public static bool FitTogether(BlockState b1, BlockState b2) {
            return (int)b1 + (int)b2 <= 2;
        }

        /// <summary>
        /// Merging keeps whichever state has the higher integer value, so the result never ranks
        /// below either input.
        /// </summary>
        public static BlockState Add(BlockState b1, BlockState b2) {
            return (BlockState)Math.Max((int)b1, (int)b2);
        }
        
        //assumes a 1 x 1 block
        public static double SpaceTaken(BlockState b) {
            // Half the integer value, so a state of value 2 counts as one whole cell.
            return (double)(int)b / 2;
        }

        public static string GetMapString(BlockState[,] blocks) {
            string result = string.Empty;
            for (int i = 0; i < blocks.GetLength(0); i++) {
                for (int j = 0; j < blocks.GetLength(1); j++) {
                    switch (blocks[i, j])
                    {
                    case BlockState.Empty:
                        result += " ";
                        break;
                    case BlockState.Edge:
                        result += "-";
                        break;
                    case BlockState.Taken:
                        result += "#";
                        break;
                    }
                }
                // Rows follow the first index. No newline follows the last row, and a state
                // outside the three cases adds no character.
                if (i < blocks.GetLength(0) - 1) {
                    result += Environment.NewLine;
                }
            }

            return result;
        }
    }
}
