/*
 * Builds the Data Matrix module placement map, which records for each module of the data area
 * which codeword and which bit of it lands there. PrintBitmap resets the shared size fields and
 * matrix, then walks a diagonal zigzag that starts at row 4, column 0. Along the way it places
 * eight-module codeword shapes with PlaceUtah and, at certain start positions, one of four corner
 * shapes. Every helper writes through PlaceModule, which wraps positions that fall off the top or
 * left edge. The fields are overwritten on each PrintBitmap call, so an instance handles one
 * placement at a time.
 */
namespace Mivoza.Pdf.NetStandard
{
    //
    // Places the Data Matrix codewords into the module matrix.
    //
    internal class NetworkDictionary
    {
        private int numRows;
        private int numColumns;
        /// <summary>
        /// Row-major map in which 0 marks a module not yet assigned. Any other value is position *
        /// 10 + bit, with bit from 1 to 8.
        /// </summary>
        private int[] matrix;

        internal NetworkDictionary()
        {
        }

        // places one module, wrapping around the matrix edges
        private void PlaceModule(int row, int column, int position, int bit)
        {
            // A negative row wraps to the bottom and shifts the column by 4 - ((numRows + 4) % 8).
            // For example, with 10 rows, row -1 becomes 9 and the column moves by 4 - 6 = -2.
            if (row < 0)
            {
                row += numRows;
                column += 4 - ((numRows + 4) % 8);
            }
            // The column wrap runs after the row wrap. A column pushed negative by the row shift
            // is therefore wrapped as well, which moves the row in turn.
            if (column < 0)
            {
                column += numColumns;
                row += 4 - ((numColumns + 4) % 8);
            }

            // Because position starts at 1, every codeword module holds at least 11, so it never
            // looks like the empty value 0.
            matrix[row * numColumns + column] = position * 10 + bit;
        }

        // places the 8 modules of a standard shaped codeword
        private void PlaceUtah(int row, int column, int position)
        {
            // the codewords are placed in modules.
            PlaceModule(row - 2, column - 2, position, 1);
            PlaceModule(row - 2, column - 1, position, 2);
            PlaceModule(row - 1, column - 2, position, 3);
            PlaceModule(row - 1, column - 1, position, 4);
            PlaceModule(row - 1, column, position, 5);
            PlaceModule(row, column - 2, position, 6);
            PlaceModule(row, column - 1, position, 7);
            // Bit 8 sits on the anchor module itself, and bits 1 to 7 fill the two rows above it
            // and the two columns to its left. An anchor near the top or left edge therefore
            // depends on the wrap in PlaceModule.
            PlaceModule(row, column, position, 8);

        }

        // corner case 1
        private void PlaceCorner1(int position)
        {
            // Corner shapes split one codeword between the bottom-left and top-right of the area.
            // They use fixed offsets from numRows and numColumns instead of an anchor.
            PlaceModule(numRows - 1, 0, position, 1);
            PlaceModule(numRows - 1, 1, position, 2);
            PlaceModule(numRows - 1, 2, position, 3);
            PlaceModule(0, numColumns - 2, position, 4);
            PlaceModule(0, numColumns - 1, position, 5);
            PlaceModule(1, numColumns - 1, position, 6);
            PlaceModule(2, numColumns - 1, position, 7);
            PlaceModule(3, numColumns - 1, position, 8);
        }

        // corner case 2
        private void PlaceCorner2(int position)
        {
            PlaceModule(numRows - 3, 0, position, 1);
            PlaceModule(numRows - 2, 0, position, 2);
            PlaceModule(numRows - 1, 0, position, 3);
            PlaceModule(0, numColumns - 4, position, 4);
            PlaceModule(0, numColumns - 3, position, 5);
            PlaceModule(0, numColumns - 2, position, 6);
            PlaceModule(0, numColumns - 1, position, 7);
            PlaceModule(1, numColumns - 1, position, 8);
        }

        // corner case 3
        private void PlaceCorner3(int position)
        {
            PlaceModule(numRows - 3, 0, position, 1);
            PlaceModule(numRows - 2, 0, position, 2);
            PlaceModule(numRows - 1, 0, position, 3);
            PlaceModule(0, numColumns - 2, position, 4);
            PlaceModule(0, numColumns - 1, position, 5);
            PlaceModule(1, numColumns - 1, position, 6);
            PlaceModule(2, numColumns - 1, position, 7);
            PlaceModule(3, numColumns - 1, position, 8);
        }

        // corner case 4
        private void PlaceCorner4(int position)
        {
            PlaceModule(numRows - 1, 0, position, 1);
            PlaceModule(numRows - 1, numColumns - 1, position, 2);
            PlaceModule(0, numColumns - 3, position, 3);
            PlaceModule(0, numColumns - 2, position, 4);
            PlaceModule(0, numColumns - 1, position, 5);
            PlaceModule(1, numColumns - 3, position, 6);
            PlaceModule(1, numColumns - 2, position, 7);
            PlaceModule(1, numColumns - 1, position, 8);
        }

        /// <summary>
        /// Places the encoded data into the basic matrix.
        /// </summary>
        /// <param name="maxRows">Number of rows.</param>
        /// <param name="maxColumns">Number of columns.</param>
        /// <returns>Each placed module holds codeword position * 10 + bit number.</returns>
        internal int[] PrintBitmap(int maxRows, int maxColumns)
        {
            numRows = maxRows;
            numColumns = maxColumns;
            matrix = new int[maxRows * maxColumns];

            for (int row = 0; row < maxRows; row++)
            {
                for (int column = 0; column < maxColumns; column++)
                {
                    matrix[row * maxColumns + column] = 0;
                }
            }

            // position counts placed codewords from 1, so position - 1 is the zero-based index of
            // the codeword being placed.
            int position = 1;
            int row_temp = 4;
            int column_temp = 0;

            do
            {
                // repeatedly first check for one of the special corner cases, then...  
                if ((row_temp == maxRows) && (column_temp == 0))
                {
                    PlaceCorner1(position++);
                }
                // Corners 2 and 3 share the same start position but never both fire. maxColumns %
                // 8 == 4 implies maxColumns % 4 == 0, which rules out the corner 2 condition.
                if ((row_temp == maxRows - 2) && (column_temp == 0) && (maxColumns % 4 != 0))
                {
                    PlaceCorner2(position++);
                }
                if ((row_temp == maxRows - 2) && (column_temp == 0) && (maxColumns % 8 == 4))
                {
                    PlaceCorner3(position++);
                }
                if ((row_temp == maxRows + 4) && (column_temp == 2) && (maxColumns % 8 == 0))
                {
                    PlaceCorner4(position++);
                }

                // ...sweep upward diagonally... 
                do
                {
                    // Positions outside the area are stepped over without placing anything. A
                    // module already claimed, for example by a corner shape, is skipped, so no
                    // codeword overwrites another.
                    if ((row_temp < maxRows) && (column_temp >= 0))
                    {
                        if (matrix[row_temp * maxColumns + column_temp] == 0)
                            PlaceUtah(row_temp, column_temp, position++);
                    }
                    row_temp -= 2;
                    column_temp += 2;
                }
                while ((row_temp >= 0) && (column_temp < maxColumns));
                // Moves from the end of the upward sweep to the start of the downward one. The
                // adjustment after the downward sweep does the reverse, so each pair of sweeps
                // shifts the zigzag to the right.
                row_temp += 1;
                column_temp += 3;

                // ... and then sweep downward diagonally 
                do
                {
                    if ((row_temp >= 0) && (column_temp < maxColumns))
                    {
                        if (matrix[row_temp * maxColumns + column_temp] == 0)
                            PlaceUtah(row_temp, column_temp, position++);
                    }
                    row_temp += 2;
                    column_temp -= 2;
                }
                while ((row_temp < maxRows) && (column_temp >= 0));
                row_temp += 3;
                column_temp += 1;
            }
            while ((row_temp < maxRows) || (column_temp < maxColumns));

            // finish with bottom-right corner case 
            if (matrix[maxRows * maxColumns - 1] == 0)
            {
                // When the walk leaves the bottom-right module unassigned, that module and the one
                // a row up and a column left (row maxRows - 2, column maxColumns - 2) both get the
                // fixed value 1 instead of a codeword reference.
                matrix[maxRows * maxColumns - 1] = 1;
                matrix[maxRows * maxColumns - maxColumns - 2] = 1;
            }

            // A new array is allocated on every call, so a later call does not alter an array
            // returned earlier.
            return matrix;
        }
    }
}
