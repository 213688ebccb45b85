namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents PDF preferred display unit kinds.
    /// </summary>
    public enum PdfPreferredDisplayUnit
    {
        /// <summary>
        /// Metre unit (1).
        /// </summary>
        Metre = 1,

        /// <summary>
        /// Kilometre unit (1000).
        /// </summary>
        Kilometre = 2,

        /// <summary>
        /// Foot unit (0.3048).
        /// </summary>
        Foot = 3,

        /// <summary>
        /// US foot unit (0.304800609601219).
        /// </summary>
        USFoot = 4,

        /// <summary>
        /// Mile unit (1609.344).
        /// </summary>
        Mile = 5,

        /// <summary>
        /// Nautical mile unit (1852).
        /// </summary>
        NauticalMile = 6,

        /// <summary>
        /// Square metre unit (1).
        /// </summary>
        SquareMetre = 101,

        /// <summary>
        /// Hectare unit (10000).
        /// </summary>
        Hectare = 102,

        /// <summary>
        /// Square kilometre unit (1000000).
        /// </summary>
        SquareKilometre = 103,

        /// <summary>
        /// Square foot unit (0.09290304).
        /// </summary>
        SquareUSFoot = 104,

        /// <summary>
        /// Acre unit (4046.85642239981).
        /// </summary>
        Acre = 105,

        /// <summary>
        /// Square mile unit (2589988.11033602).
        /// </summary>
        SquareMile = 106,

        /// <summary>
        /// Degree unit.
        /// </summary>
        Degree = 201,

        /// <summary>
        /// Grad unit (0.9).
        /// </summary>
        Grad = 202
    }
}
