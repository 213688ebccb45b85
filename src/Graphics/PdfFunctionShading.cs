/*
 * Builds and reads a function-based (type 1) shading, where a function maps each point of a domain
 * rectangle to a color. The default constructor writes only /ShadingType, so /Function, /Domain
 * and /Matrix stay absent until their setters run. The loading constructor turns an existing
 * /Function dictionary into a PdfFunction. Domain and Matrix are read from and written to the base
 * class's _shading dictionary on each access.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines a shading of The Type 1 is defined by a two-dimensional function (or a set of 4 functions) that is used to calculate the color for given position.
	/// </summary>
	public class PdfFunctionShading : PdfShading
	{
		/// <summary>
		/// Null until Function is set or a loaded /Function dictionary is converted.
		/// </summary>
		PdfFunction _function;

        /// <summary>
        /// Initializes a new PdfFunctionShading instance.
        /// </summary>
		public PdfFunctionShading()
		{
            _shading[PdfNames.ShadingType] = new PdfCosNumber(1); // required function shading identificator
		}

		/// <summary>
        /// Constructor for internal use.
        /// </summary>
        /// <param name="dictionary">Underlying dictionary of the function shading.</param>
		internal PdfFunctionShading(PdfCosDictionaryContainer dictionary) : 
			base(dictionary)
		{
			// get function
            PdfCosDictionary functionDictionary = dictionary[PdfNames.Function] as PdfCosDictionary;

			// Only a dictionary value is converted; otherwise the Function getter returns null.
			if (functionDictionary != null)
			{
				// convert to function object from its dictionary
                _function = PdfFunction.CreateFromCosFunction(functionDictionary);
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
                    throw new System.ArgumentNullException("Function", "Function cannot be null.");
				}

                _function = value;
                // Storing the function's dictionary keeps /Function in step with the field.
                _shading[PdfNames.Function] = _function.FunctionCosDictionary;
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
                    // Four values, read as xmin xmax ymin ymax; each is clamped into 0 to 1 inside
                    // the caller's own array, so {-1, 0.5, 0.2, 3} becomes {0, 0.5, 0.2, 1}. The
                    // order within each pair is not checked.
                    if (value.Length != 4)
                    {
                        throw new ArgumentOutOfRangeException("Domain", "Domain array must have 4 elements.");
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

                    if (value[2] < 0d)
                    {
                        value[2] = 0d;
                    }

                    if (value[2] > 1d)
                    {
                        value[2] = 1d;
                    }

                    if (value[3] < 0d)
                    {
                        value[3] = 0d;
                    }

                    if (value[3] > 1d)
                    {
                        value[3] = 1d;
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
        /// Gets or sets transformation matrix.
        /// </summary>
        public double[] Matrix
        {
            get
            {
                double[] values = null;
                // Returns the six /Matrix numbers as a new array, or null when the entry is absent
                // or not an array.
                PdfCosArray matrixArray = _shading[PdfNames.Matrix] as PdfCosArray;

                if (matrixArray != null)
                {
                    values = matrixArray.ToDoubleArray();
                }

                return values;
            }

            set
            {
                if (value != null)
                {
                    // Matrix needs exactly six numbers, the a b c d e f of a transformation
                    // matrix, and unlike Domain they are stored without clamping.
                    if (value.Length != 6)
                    {
                        throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 6 elements.");
                    }

                    _shading[PdfNames.Matrix] = new PdfCosArray(value);
                }
                else
                {
                    // A null value assigns null to /Matrix.
                    _shading[PdfNames.Matrix] = null;
                }
            }
        }

	}
}
