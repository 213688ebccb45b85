/*
 * Builds and reads an axial (type 2) shading, keeping its entries in the _shading dictionary of
 * the base class. The geometry sits in a four-number /Coords array: StartPoint uses indices 0 and
 * 1, and EndPoint uses indices 2 and 3. /Domain and /Extend are read from and written to the
 * dictionary on each access. The colors are kept in fields and copied into the C0 and C1 arrays of
 * an exponential function stored as /Function, so Function must hold a PdfExponentialFunction
 * before StartColor or EndColor is set. The loading constructor rebuilds both colors from C0 and
 * C1.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies a smooth gradient between two colors along a line parallel to one of the axes.
	/// </summary>
	public class PdfAxialShading : PdfShading
	{
		/// <summary>
		/// Function whose dictionary is stored under /Function; null when a loaded dictionary has
		/// no /Function dictionary.
		/// </summary>
		PdfFunction _function;
        /// <summary>
        /// Cached colors returned by the getters; they change only through the color setters or the
        /// loading constructor and are not re-read from the dictionary.
        /// </summary>
        PdfColor _pdfStartColor;
        PdfColor _pdfEndColor;

        /// <summary>
        /// Initializes a new PdfAxialShading instance.
        /// </summary>
		public PdfAxialShading()
		{
            _shading[PdfNames.ShadingType] = new PdfCosNumber(2); // required axial shading identificator

            // add default exponental interpolation
            PdfExponentialFunction function = new PdfExponentialFunction();
            // Domain 0 to 1 with exponent 1 makes the function a linear blend, so at t = 0.5 it
            // yields the color halfway between C0 and C1.
            function.Domain = new double[2] { 0, 1 };
            function.Exponent = 1;
            // Function is assigned before the colors because the StartColor and EndColor setters
            // throw unless Function is a PdfExponentialFunction.
            this.Function = function;

            // Black to white by default; each color setter also sets ColorSpace from its color, so
            // after both lines ColorSpace is the end color's space.
            this.StartColor = new PdfRgbColor(0, 0, 0);
            this.EndColor = new PdfRgbColor(255, 255, 255);

            // Four zeros give the StartPoint and EndPoint setters an array to write into by index;
            // both points sit at the origin until set.
            _shading[PdfNames.Coords] = new PdfCosArray(new double[4]);
		}

		/// <summary>
        /// Constructor for internal use.
        /// </summary>
        /// <param name="dictionary">Underlying dictionary of the axial shading.</param>
		internal PdfAxialShading(PdfCosDictionaryContainer dictionary) : 
			base(dictionary)
		{
			// get function
            PdfCosDictionary functionDictionary = dictionary[PdfNames.Function] as PdfCosDictionary;

			// Only a /Function value that is a dictionary is converted; any other value leaves
			// _function null, and the Function getter then returns null.
			if (functionDictionary != null)
			{
				// convert to function object from its dictionary
                _function = PdfFunction.CreateFromCosFunction(functionDictionary);
			}

            // exponential function used for axial
            if (ColorSpace != null && _function != null)
            {
                PdfExponentialFunction exponentialFuntion = _function as PdfExponentialFunction; // axial always use it
                if (exponentialFuntion != null)
                {
                    // Colors are rebuilt from the function's C0 and C1 arrays through the current
                    // color space; if ColorSpace is null or the function is not exponential,
                    // StartColor and EndColor stay null.
                    _pdfStartColor = this.ColorSpace.CreateColor(exponentialFuntion.C0);
                    _pdfEndColor = this.ColorSpace.CreateColor(exponentialFuntion.C1);
                }
            }
		}

        /// <summary>
        /// Gets or sets function.
        /// </summary>
		public PdfFunction Function
		{
			get
			{
				return _function;
			}

			set
			{
				if (value == null)
				{
                    throw new ArgumentNullException("Function", "Function cannot be null.");
				}

                _function = value;
                // Writing the function's dictionary keeps /Function in step with the field; the
                // cached colors are not updated, and a non-exponential function makes later
                // StartColor or EndColor sets throw.
                _shading[PdfNames.Function] = _function.FunctionCosDictionary;
			}
		}

        /// <summary>
        /// Gets or sets start point.
        /// </summary>
        public PdfPoint StartPoint
        {
            get
            {
                PdfPoint startPoint = null;
                // Coords holds x0 y0 x1 y1 and the start point is the first pair; the getter
                // returns null when /Coords is not an array.
                PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                if (coords != null)
                {
                    double[] values = coords.ToDoubleArray();
                    startPoint = new PdfPoint(values[0], values[1]);

                }
                return startPoint;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("StartPoint cannot be null.");
                }

                // Only indices 0 and 1 are replaced, so the end point is kept as it was.
                PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                coords[0] = new PdfCosNumber(value.X);
                coords[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets end point.
        /// </summary>
        public PdfPoint EndPoint
        {
            get
            {
                PdfPoint endPoint = null;
                // Reads the second pair of /Coords, indices 2 and 3; null when /Coords is not an
                // array.
                PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                if (coords != null)
                {
                    double[] values = coords.ToDoubleArray();
                    endPoint = new PdfPoint(values[2], values[3]);
                }
                return endPoint;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("EndPoint cannot be null.");
                }

                PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                // Writes only x1 and y1, leaving the start point untouched.
                coords[2] = new PdfCosNumber(value.X);
                coords[3] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets domain.
        /// </summary>
        public double[] Domain
        {
            get
            {
                double[] values = null;
                // Returns the /Domain values as a new array, or null when the entry is absent or
                // not an array.
                PdfCosArray domainArray = _shading[PdfNames.Domain] as PdfCosArray;

                if (domainArray != null)
                {
                    values = domainArray.ToDoubleArray();
                }

                return values;
            }

            set
            {
                if (value != null)
                {
                    // Exactly two bounds are required; each is then clamped into 0 to 1 inside the
                    // caller's own array, so {-0.5, 2} is stored as {0, 1} and the caller's array
                    // is left holding {0, 1}. The order of the two bounds is not checked.
                    if (value.Length != 2)
                    {
                        throw new ArgumentOutOfRangeException("Domain", "Domain array must have 2 elements.");
                    }

                    if (value[0] < 0d)
                    {
                        value[0] = 0d;
                    }

                    if (value[0] > 1d)
                    {
                        value[0] = 1d;
                    }

                    if (value[1] < 0d)
                    {
                        value[1] = 0d;
                    }

                    if (value[1] > 1d)
                    {
                        value[1] = 1d;
                    }

                    _shading[PdfNames.Domain] = new PdfCosArray(value);
                }
                else
                {
                    // A null value assigns null to /Domain instead of writing an array.
                    _shading[PdfNames.Domain] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the start color of shading.
        /// </summary>
        public PdfColor StartColor
        {
            get
            {
				return _pdfStartColor;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("StartColor", "StartColor cannot be null.");
                }

                _pdfStartColor = value;

                // ColorSpace follows the color just set; because the shading holds one color
                // space, start and end colors are expected to share it, and the later of the two
                // sets decides it.
                this.ColorSpace = _pdfStartColor.ColorSpace;

                // By the time this check runs, the field and ColorSpace are already updated; the
                // components go into C0, the function's output at the lower bound of its domain.
                PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;
                if (exponentialFunction == null)
                {
                    throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
                }

                // The color's InsertContext supplies the components written as C0.
                exponentialFunction.C0 = _pdfStartColor.ComponentArray;
            }
        }

        /// <summary>
        /// Gets or sets the end color of shading.
        /// </summary>
        public PdfColor EndColor
        {
            get
            {
                return _pdfEndColor;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("EndColor", "EndColor cannot be null.");
                }

                _pdfEndColor = value;

                this.ColorSpace = _pdfEndColor.ColorSpace;

                PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;
                if (exponentialFunction == null)
                {
                    throw new ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
                }

                // C1 is the function's output at the upper bound of its domain, so with Domain 0
                // to 1 it gives the color at EndPoint.
                exponentialFunction.C1 = _pdfEndColor.ComponentArray;
            }
        }

        /// <summary>
        /// Gets or sets value that indicating whether to extend the shading beyond the starting point of the axis.
        /// </summary>
        public bool ExtendStart
        {
            get
            {
                bool extend = false;

                // Start extension is true only when /Extend has at least two entries and the first
                // one is a boolean true; anything else reads as false.
                PdfCosArray coords = _shading.GetKeyValueAsArray("/Extend", null);

                if (coords != null && coords.Length >= 2)
                {
                    PdfCosBoolean val = coords[0] as PdfCosBoolean;
                    if (val != null)
                    {
                        extend = val.Value;
                    }
                }

                return extend;
            }

            set
            {
                PdfCosArray extendArray = _shading[PdfNames.Extend] as PdfCosArray;
                // A missing /Extend is created as [false false], so the other flag keeps its
                // default.
                if (extendArray == null)
                {
                    extendArray = new PdfCosArray();
                    extendArray.Add(new PdfCosBoolean(false));
                    extendArray.Add(new PdfCosBoolean(false));
                    _shading[PdfNames.Extend] = extendArray;
                }

                // A one-element array is padded to two so that index 1 exists and both getters,
                // which need at least two entries, can read it; for example [true] becomes [true
                // false] before index 0 is set.
                if (extendArray.Length == 1)
                {
                    extendArray.Add(new PdfCosBoolean(false));
                }

                if (extendArray != null)
                {
                    extendArray[0] = new PdfCosBoolean(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets value that indicating whether to extend the shading beyond the ending point of the axis.
        /// </summary>
        public bool ExtendEnd
        {
            get
            {
                bool extend = false;

                // Same rule as ExtendStart, applied to index 1: false unless there are two entries
                // and the second is a boolean.
                PdfCosArray coords = _shading[PdfNames.Extend] as PdfCosArray;

                if (coords != null)
                {
                    if (coords.Length >= 2)
                    {
                        PdfCosBoolean val = coords[1] as PdfCosBoolean;
                        if (val != null)
                        {
                            extend = val.Value;
                        }
                    }
                }

                return extend;
            }

            set
            {
                // Same creation and padding as ExtendStart; an absent /Extend set to true here
                // becomes [false true].
                PdfCosArray extendArray = _shading[PdfNames.Extend] as PdfCosArray;
                if (extendArray == null)
                {
                    extendArray = new PdfCosArray();
                    extendArray.Add(new PdfCosBoolean(false));
                    extendArray.Add(new PdfCosBoolean(false));
                    _shading[PdfNames.Extend] = extendArray;
                }

                if (extendArray.Length == 1)
                {
                    extendArray.Add(new PdfCosBoolean(false));
                }

                if (extendArray != null)
                {
                    extendArray[1] = new PdfCosBoolean(value);
                }
            }
        }
    }
}
