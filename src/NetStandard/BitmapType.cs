/*
 * Scores a module matrix for how poorly a mask performs and tests whether a mask pattern applies
 * at a cell, in the manner of QR code masking. Each scoring method reads the matrix from
 * UpdateDockingPane and uses SaveIcon as the column count and DeployIcon as the row count.
 * Penalties grow with long same-value runs, 2x2 blocks, finder-like sequences and an uneven
 * balance of 1 and 0 cells. Every member is static and no state is kept.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal sealed class BitmapType
    {
        #region Constructors.

        /// <summary>
        /// Private, so the class is reached only through its static members.
        /// </summary>
        private BitmapType()
        {
        }

        #endregion

        #region Methods.

        /// <summary>
        /// Adds the run penalties along rows (true) to those along columns (false).
        /// </summary>
        internal static int BatchBuildGroup(MenuItemConverter currentUrl)
        {
            return SaveIcon(currentUrl, true) + SaveIcon(currentUrl, false);
        }

        /// <summary>
        /// Each 2x2 square whose four cells share one value adds 3. Squares overlap, so a 3x3
        /// single-value area holds four squares and scores 12. The loops stop one short of the last
        /// row and column because each cell is compared with its right and lower neighbors.
        /// </summary>
        internal static int BatchBuildStream(MenuItemConverter currentUrl)
        {
            int result = 0;

            sbyte[][] matrix = currentUrl.UpdateDockingPane();

            int width = currentUrl.SaveIcon();
            int height = currentUrl.DeployIcon();

            for (int y = 0; y < height - 1; y++)
            {
                for (int x = 0; x < width - 1; x++)
                {
                    int color = matrix[y][x];

                    if (color == matrix[y][x + 1] && color == matrix[y + 1][x] && color == matrix[y + 1][x + 1])
                    {
                        result += 3;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks for 1,0,1,1,1,0,1 horizontally and vertically with four 0 cells directly after or
        /// before it, adding 40 per match. The bounds checks keep every index inside the matrix.
        /// </summary>
        internal static int ReduceStream(MenuItemConverter currentUrl)
        {
            int result = 0;

            sbyte[][] matrix = currentUrl.UpdateDockingPane();

            int width = currentUrl.SaveIcon();
            int height = currentUrl.DeployIcon();

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if ((x + 6 < width) && matrix[y][x] == 1 && matrix[y][x + 1] == 0 && matrix[y][x + 2] == 1 && matrix[y][x + 3] == 1 && matrix[y][x + 4] == 1 && matrix[y][x + 5] == 0 && matrix[y][x + 6] == 1)
                    {
                        if ((x + 10 < width && matrix[y][x + 7] == 0 && matrix[y][x + 8] == 0 && matrix[y][x + 9] == 0 && matrix[y][x + 10] == 0) || (x - 4 >= 0 && matrix[y][x - 1] == 0 && matrix[y][x - 2] == 0 && matrix[y][x - 3] == 0 && matrix[y][x - 4] == 0))
                        {
                            result += 40;
                        }
                    }
                    if ((y + 6 < height) && matrix[y][x] == 1 && matrix[y + 1][x] == 0 && matrix[y + 2][x] == 1 && matrix[y + 3][x] == 1 && matrix[y + 4][x] == 1 && matrix[y + 5][x] == 0 && matrix[y + 6][x] == 1)
                    {
                        if ((y + 10 < height && matrix[y + 7][x] == 0 && matrix[y + 8][x] == 0 && matrix[y + 9][x] == 0 && matrix[y + 10][x] == 0) || (y - 4 >= 0 && matrix[y - 1][x] == 0 && matrix[y - 2][x] == 0 && matrix[y - 3][x] == 0 && matrix[y - 4][x] == 0))
                        {
                            result += 40;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Penalizes how far the share of cells equal to 1 lies from 50 percent, at 10 per whole
        /// 5-percent step. For example, 250 of 441 cells gives 56.69, then 6.69, truncated to 6,
        /// divided by 5 gives 1, times 10 gives 10. Truncation happens before Math.Abs, so 45.5
        /// percent yields 0.
        /// </summary>
        internal static int ProcessQueue(MenuItemConverter currentUrl)
        {
            int result = 0;

            sbyte[][] matrix = currentUrl.UpdateDockingPane();

            int width = currentUrl.SaveIcon();
            int height = currentUrl.DeployIcon();

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (matrix[y][x] == 1)
                    {
                        result++;
                    }
                }
            }
            int total = currentUrl.DeployIcon() * currentUrl.SaveIcon();

            return Math.Abs((int)((double)result / (double)total * 100 - 50)) / 5 * 10;
        }

        /// <summary>
        /// True when the pattern chosen by currentUrl applies at this position. False when
        /// OptionsCollection.IsValidMaskPattern rejects currentUrl or no case matches.
        /// </summary>
        internal static bool DeployIcon(int currentUrl, int dataMap, int addressPosition)
        {
            if (!OptionsCollection.IsValidMaskPattern(currentUrl)) return false;

            int num;
            // The cell is masked when the chosen expression is 0. For case 4, addressPosition 3
            // and dataMap 4 give (1 + 1) & 1 = 0, so the result is true.
            switch (currentUrl)
            {
                case 0:
                    num = (addressPosition + dataMap) & 1;
                    break;
                case 1:
                    num = addressPosition & 1;
                    break;
                case 2:
                    num = dataMap % 3;
                    break;
                case 3:
                    num = (addressPosition + dataMap) % 3;
                    break;
                case 4:
                    num = ((addressPosition >> 1) + dataMap / 3) & 1;
                    break;
                case 5:
                    int temp = addressPosition * dataMap;

                    // This is zero only when the product is a multiple of 6; 2 times 3 gives 0 +
                    // 0.
                    num = (temp & 1) + temp % 3;
                    break;
                case 6:
                    temp = addressPosition * dataMap;

                    num = ((temp & 1) + temp % 3) & 1;
                    break;
                case 7:
                    temp = addressPosition * dataMap;

                    num = (temp % 3 + (addressPosition + dataMap & 1)) & 1;
                    break;
                default:
                    num = 1;
                    break;
            }
            return (num == 0);
        }

        /// <summary>
        /// When dataMap is true it walks each row (a rows of b cells); otherwise it walks each
        /// column. A run adds 3 on reaching 5 cells and 1 for each further cell, so a run of 7
        /// scores 5.
        /// </summary>
        private static int SaveIcon(MenuItemConverter currentUrl, bool dataMap)
        {
            int result = 0;

            int count = 0;
            // Starting at -1 makes the first cell begin a new run unless that cell holds -1.
            int j = -1;

            int a = dataMap ? currentUrl.DeployIcon() : currentUrl.SaveIcon();
            int b = dataMap ? currentUrl.SaveIcon() : currentUrl.DeployIcon();

            sbyte[][] matrix = currentUrl.UpdateDockingPane();

            for (int i = 0; i < a; i++)
            {
                for (int k = 0; k < b; k++)
                {
                    int modulePoint = dataMap ? matrix[i][k] : matrix[k][i];

                    if (modulePoint == j)
                    {
                        count++;

                        if (count == 5)
                        {
                            result += 3;
                        }
                        else if (count > 5)
                        {
                            result += 1;
                        }
                    }
                    else
                    {
                        count = 1;

                        j = modulePoint;
                    }
                }
                // count resets for each line while j keeps the previous line's last value. A
                // matching first cell still goes from 0 to 1, so runs never carry across lines.
                count = 0;
            }
            return result;
        }

        #endregion
    }
}
