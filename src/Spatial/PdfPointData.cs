/*
 * Exposes a point data dictionary as typed .NET values: PointTypes maps its Names array to
 * PdfPointDataType values, and ExtendedPoints maps its XPTS array of number arrays to double[][].
 * A new instance gets a fresh dictionary with Type PtData and Subtype Cloud, and the internal
 * constructor wraps an existing one. No values are cached, so every getter rebuilds its result
 * from the dictionary and every setter replaces the whole array.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents point data dictionary.
    /// </summary>
    public class PdfPointData
    {
        /// <summary>
        /// This is the only state, so an edit made through PointDataCosDictionary shows up in the
        /// properties at once.
        /// </summary>
        private PdfCosDictionary _cosPointData;

        /// <summary>
        /// Initializes new instance of PdfPointData class.
        /// </summary>
        public PdfPointData()
        {
            _cosPointData = new PdfCosDictionaryContainer();
            _cosPointData[Core.PdfNames.Type] = Core.PdfNames.PtData;
            _cosPointData[Core.PdfNames.Subtype] = Core.PdfNames.Cloud;
        }

        internal PdfPointData(PdfCosDictionary cosPointData)
        {
            _cosPointData = cosPointData;
        }

        internal PdfCosDictionary PointDataCosDictionary
        {
            get
            {
                return _cosPointData;
            }
        }

        /// <summary>
        /// Gets or sets name array in current point data dictionary
        /// </summary>
        public PdfPointDataType [] PointTypes
        {
            get
            {
                // The result stays null when the Names entry is missing or is not an array.
                PdfPointDataType[] result = null; 
                PdfCosArray namesArray = _cosPointData[Core.PdfNames.Names] as PdfCosArray;
                if (namesArray != null)
                {
                    result = new PdfPointDataType[namesArray.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        // Names come back with their leading slash and are compared exactly. An
                        // unrecognised name leaves that slot at the enum's default value, so the
                        // result length always matches the array.
                        string aCoord = namesArray.GetElementAsString(i);
                        if (aCoord == "/LAT")
                        {
                            result[i] = PdfPointDataType.Latitude;
                        }
                        else if (aCoord == "/LON")
                        {
                            result[i] = PdfPointDataType.Longitude;
                        }
                        else if (aCoord == "/ALT")
                        {
                            result[i] = PdfPointDataType.Altitude;
                        }
                    }
                }
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("PointTypes");
                }
                // Values other than the three known ones are skipped, so the stored array can be
                // shorter than the input. For example, { Latitude, Longitude } is stored as [/LAT
                // /LON].
                PdfCosArray aNamesArray = new PdfCosArray();
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == PdfPointDataType.Latitude)
                    {
                        aNamesArray.Add(Core.PdfNames.LAT);
                    }
                    else if (value[i] == PdfPointDataType.Longitude)
                    {
                        aNamesArray.Add(Core.PdfNames.LON);
                    }
                    else if (value[i] == PdfPointDataType.Altitude)
                    {
                        aNamesArray.Add(Core.PdfNames.ALT);
                    }
                }
                _cosPointData[Core.PdfNames.Names] = aNamesArray;
            }
        }

        /// <summary>
        /// Gets or sets points
        /// </summary>
        public double [][] ExtendedPoints
        {
            get
            {
               double[][] result = null;
               PdfCosArray pointsArray = _cosPointData[Core.PdfNames.XPTS] as PdfCosArray;
               if (pointsArray != null)
               {
                   // Entries that are not arrays leave a null row, which keeps row indexes equal
                   // to the stored positions.
                   result = new double[pointsArray.Length][];
                   for (int i = 0; i < pointsArray.Length; i++)
                   {
                       PdfCosArray aPointsData = pointsArray[i] as PdfCosArray;
                       if (aPointsData != null)
                       {
                           result[i] = aPointsData.ToDoubleArray();
                       }
                   }
               }
               return result;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ExtendedPoints");
                }
                PdfCosArray aPointsArray = new PdfCosArray();
                // Null rows are skipped, so later rows shift down. For example, { {1,2}, null,
                // {3,4} } is stored as two arrays and reads back with length 2.
                _cosPointData[Core.PdfNames.XPTS] = aPointsArray;
                for (int i = 0; i < value.Length; i++)
                {
                    double[] aData = value[i];
                    if (aData != null)
                    {
                        aPointsArray.Add(new PdfCosArray(aData));
                    }
                }
            }
        }
    }
}
