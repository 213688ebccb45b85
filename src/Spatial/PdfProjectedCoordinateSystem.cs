using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// A projected coordinate system has a 2D coordinate system and based on a geographic coordinate system.
    /// </summary>
    public class PdfProjectedCoordinateSystem : PdfCoordinateSystem
    {
        /// <summary>
        /// Initializes new instance of PdfProjectedCoordinateSystem class.
        /// </summary>
        public PdfProjectedCoordinateSystem()
        {
            // Only the type name is set here; the dictionary itself comes from the base class.
            cosCoodinateSystem[Core.PdfNames.Type] = Core.PdfNames.PROJCS;
        }

        internal PdfProjectedCoordinateSystem(PdfCosDictionary cosProjectedSystem)
        {
            // Replaces the base dictionary so edits go straight to the loaded object.
            cosCoodinateSystem = cosProjectedSystem;
        }
    }
}
