namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Sizes (rows by columns) of a DataMatrix barcode.
    /// </summary>
    public enum DataMatrixBarcodeSize
    {
        /// <summary>
        /// 10 rows by 10 columns.
        /// </summary>
        Size10x10,

        /// <summary>
        /// 12 rows by 12 columns.
        /// </summary>
        Size12x12,

        /// <summary>
        /// 14 rows by 14 columns.
        /// </summary>
        Size14x14,

        /// <summary>
        /// 16 rows by 16 columns.
        /// </summary>
        Size16x16,

        /// <summary>
        /// 18 rows by 18 columns.
        /// </summary>
        Size18x18,

        /// <summary>
        /// 20 rows by 20 columns.
        /// </summary>
        Size20x20,

        /// <summary>
        /// 22 rows by 22 columns.
        /// </summary>
        Size22x22,

        /// <summary>
        /// 24 rows by 24 columns.
        /// </summary>
        Size24x24,

        /// <summary>
        /// 26 rows by 26 columns.
        /// </summary>
        Size26x26,

        /// <summary>
        /// 32 rows by 32 columns.
        /// </summary>
        Size32x32,

        /// <summary>
        /// 36 rows by 36 columns.
        /// </summary>
        Size36x36,

        /// <summary>
        /// 40 rows by 40 columns.
        /// </summary>
        Size40x40,

        /// <summary>
        /// 44 rows by 44 columns.
        /// </summary>
        Size44x44,

        /// <summary>
        /// 48 rows by 48 columns.
        /// </summary>
        Size48x48,

        /// <summary>
        /// 52 rows by 52 columns.
        /// </summary>
        Size52x52,

        /// <summary>
        /// 64 rows by 64 columns.
        /// </summary>
        Size64x64,

        /// <summary>
        /// 72 rows by 72 columns.
        /// </summary>
        Size72x72,

        /// <summary>
        /// 80 rows by 80 columns.
        /// </summary>
        Size80x80,

        /// <summary>
        /// 88 rows by 88 columns.
        /// </summary>
        Size88x88,

        /// <summary>
        /// 96 rows by 96 columns.
        /// </summary>
        Size96x96,

        /// <summary>
        /// 104 rows by 104 columns.
        /// </summary>
        Size104x104,

        /// <summary>
        /// 120 rows by 120 columns.
        /// </summary>
        Size120x120,

        /// <summary>
        /// 132 rows by 132 columns.
        /// </summary>
        Size132x132,

        /// <summary>
        /// 144 rows by 144 columns.
        /// </summary>
        Size144x144,

        /// <summary>
        /// 8 rows by 18 columns.
        /// </summary>
        Size8x18,

        /// <summary>
        /// 8 rows by 32 columns.
        /// </summary>
        Size8x32,

        /// <summary>
        /// 12 rows by 26 columns.
        /// </summary>
        Size12x26,

        /// <summary>
        /// 12 rows by 36 columns.
        /// </summary>
        Size12x36,

        /// <summary>
        /// 16 rows by 36 columns.
        /// </summary>
        Size16x36,

        /// <summary>
        /// 16 rows by 48 columns.
        /// </summary>
        Size16x48,

        /// <summary>
        /// The smallest square size that holds the data.
        /// </summary>
        Auto
    }
}
