/*
 * Builds and reads a radial (type 3) shading in the base class's _shading dictionary. The geometry
 * sits in a six-number /Coords array x0 y0 r0 x1 y1 r1, and the circle center and radius
 * properties read and patch it by index. The colors are kept in fields and copied into the C0 and
 * C1 arrays of an exponential function stored as /Function, so Function must hold a
 * PdfExponentialFunction before StartColor or EndColor is set. The loading constructor rebuilds
 * both colors from C0 and C1. /Domain is clamped into 0 to 1, and /Extend is padded to two
 * booleans when written.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;


namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies a smooth gradient between two colors along two circles.
	/// </summary>
	public class PdfRadialShading : PdfShading
	{
        /// <summary>
        /// Function whose dictionary is stored under /Function; null when the loaded /Function
        /// value is not a dictionary.
        /// </summary>
        PdfFunction _function;
        /// <summary>
        /// Cached colors returned by the getters; they change only through the color setters or the
        /// loading constructor.
        /// </summary>
        PdfColor _pdfStartColor;
        PdfColor _pdfEndColor;

        /// <summary>
        /// Initializes a new PdfRadialShading instance.
        /// </summary>
		public PdfRadialShading()
		{
            _shading[PdfNames.ShadingType] = new PdfCosNumber(3); // required radial shading identificator

            // add default exponental interpolation
            PdfExponentialFunction function = new PdfExponentialFunction();
            // Domain 0 to 1 with exponent 1 gives a linear blend from C0 to C1, so t = 0.25 lies a
            // quarter of the way from the start color.
            function.Domain = new double[2] { 0, 1 };
            function.Exponent = 1;
            // Must come before the color setters, which throw unless Function is a
            // PdfExponentialFunction.
            this.Function = function;

            // Black to white by default; each setter also sets ColorSpace, which ends as the end
            // color's space.
            this.StartColor = new PdfRgbColor(0, 0, 0);
            this.EndColor = new PdfRgbColor(255, 255, 255);

            // Six zeros leave both circles centered at the origin with radius 0 until set, and the
            // property setters write into this array by index.
            _shading[PdfNames.Coords] = new PdfCosArray(new double[6]);
		}

		/// <summary>
        /// Constructor for internal use.
        /// </summary>
        /// <param name="dictionary">Underlying dictionary of the radial shading.</param>
		internal PdfRadialShading(PdfCosDictionaryContainer dictionary) : 
			base(dictionary)
		{
			// get function
            PdfCosDictionary functionDictionary = dictionary[PdfNames.Function] as PdfCosDictionary;

			// Any /Function value that is not a dictionary leaves _function null.
			if (functionDictionary != null)
			{
				// convert to function object from its dictionary
				_function = PdfFunction.CreateFromCosFunction(functionDictionary);
			}

            // exponential function holds the start and end colors
            if (ColorSpace != null && _function != null)
            {
                PdfExponentialFunction exponentialFunction = _function as PdfExponentialFunction;
                if (exponentialFunction != null)
                {
                    // Colors stay null when ColorSpace is null or the function is not exponential.
                    _pdfStartColor = this.ColorSpace.CreateColor(exponentialFunction.C0);
                    _pdfEndColor = this.ColorSpace.CreateColor(exponentialFunction.C1);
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
                // cached colors are not updated, and a non-exponential function makes later color
                // sets throw.
                _shading[PdfNames.Function] = _function.FunctionCosDictionary;
			}
		}

        /// <summary>
        /// Gets or sets start circle center point.
        /// </summary>
        public PdfPoint StartCircleCenter
        {
            get
            {
                PdfPoint startCenter = null;
				// Reads indices 0 and 1 of /Coords; null when /Coords is not an array.
				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                if (coords != null)
                {
                    double[] values = coords.ToDoubleArray();
					startCenter = new PdfPoint(values[0], values[1]);

                }
				return startCenter;
            }

            set
            {
                if (value == null)
                {
					throw new System.ArgumentNullException("StartCircleCenter cannot be null.");
                }

				// Replaces only x0 and y0; the start radius and the end circle stay as they are.
				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                coords[0] = new PdfCosNumber(value.X);
                coords[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets start circle radius.
        /// </summary>
        public double StartCircleRadius
        {
            get
            {
                double startRadius = 0;

				// Returns 0 when /Coords is not an array, otherwise r0 at index 2.
				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;

                if (coords != null)
                {
					double[] values = coords.ToDoubleArray();
					startRadius = values[2];
                }

				return startRadius;
            }

            set
            {
                // A negative radius is raised to 0, so -3 is stored as 0; other values are written
                // as given.
                if (value < 0)
                {
                    value = 0;
                }

				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
				coords[2] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets end circle center point.
        /// </summary>
        public PdfPoint EndCircleCenter
        {
            get
            {
                PdfPoint endCenter = null;
				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                if (coords != null)
                {
                    double[] values = coords.ToDoubleArray();
					// Indices 3 and 4 hold the end center.
					endCenter = new PdfPoint(values[3], values[4]);
                }
				return endCenter;
            }

            set
            {
                if (value == null)
                {
					throw new System.ArgumentNullException("EndCircleCenter cannot be null.");
                }

				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
				// Writes only x1 and y1, leaving both radii and the start center unchanged.
				coords[3] = new PdfCosNumber(value.X);
                coords[4] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets end circle radius.
        /// </summary>
        public double EndCircleRadius
        {
            get
            {
                double endRadius = 0;

				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;

                if (coords != null)
                {
					double[] values = coords.ToDoubleArray();
					// r1 sits at index 5; the getter returns 0 when /Coords is missing.
					endRadius = values[5];
                }

				return endRadius;
            }

            set
            {
                // A negative end radius is also stored as 0.
                if (value < 0)
                {
                    value = 0;
                }

				PdfCosArray coords = _shading[PdfNames.Coords] as PdfCosArray;
                coords[5] = new PdfCosNumber(value);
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
                    // Exactly two bounds are required; each is clamped into 0 to 1 inside the
                    // caller's own array, so {0.2, 1.5} becomes {0.2, 1}.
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
        /// Gets or sets start color.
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
					throw new System.ArgumentNullException("StartColor", "StartColor cannot be null.");
				}

				_pdfStartColor = value;

				// ColorSpace follows the latest color set, so start and end colors are expected to
				// share one space.
				this.ColorSpace = _pdfStartColor.ColorSpace;

				// By the time this check runs, the field and ColorSpace are already updated.
				PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;
				if (exponentialFunction == null)
				{
					throw new System.ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
				}

				// The color's InsertContext supplies the components written as C0; EndColor writes C1
				// the same way.
				exponentialFunction.C0 = _pdfStartColor.ComponentArray;
			}
        }

        /// <summary>
        /// Gets or sets end color.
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
					throw new System.ArgumentNullException("EndColor", "EndColor cannot be null.");
				}

				_pdfEndColor = value;

				this.ColorSpace = _pdfEndColor.ColorSpace;

				PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;
				if (exponentialFunction == null)
				{
					throw new System.ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
				}

				// C1 is the function's output at the upper bound of its domain.
				exponentialFunction.C1 = _pdfEndColor.ComponentArray;
			}
        }

        /// <summary>
        /// Gets or sets value that indicating whether to extend the shading beyond the starting circle / cylinder.
        /// </summary>
        public bool ExtendStart
        {
            get
            {
                bool extend = false;

				// Start extension is true only when /Extend has at least two entries and the first
				// one is a boolean true.
				PdfCosArray coords = _shading[PdfNames.Extend] as PdfCosArray;

                if (coords != null)
                {
                    if (coords.Length >= 2)
                    {
                        PdfCosBoolean val = coords[0] as PdfCosBoolean;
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
				PdfCosArray extendArray = _shading[PdfNames.Extend] as PdfCosArray;
                // An absent /Extend is created as [false false], leaving the other flag false.
                if (extendArray == null)
                {
                    extendArray = new PdfCosArray();
                    extendArray.Add(new PdfCosBoolean(false));
                    extendArray.Add(new PdfCosBoolean(false));
					_shading[PdfNames.Extend] = extendArray;
                }

                // A one-element array is padded with false so that both getters, which need two
                // entries, can read it.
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
        /// Gets or sets value that indicating whether to extend the shading beyond the ending circle / cylinder. 
        /// </summary>
        public bool ExtendEnd
        {
            get
            {
                bool extend = false;

				// Reads index 1 under the same two-entry rule as ExtendStart.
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
