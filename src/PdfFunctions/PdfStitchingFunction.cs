/*
 * Evaluates a one-input function whose domain is split into consecutive subdomains by Bounds, with
 * one child function for each subdomain. The children live in a PdfFunctionCollection built on the
 * same COS array the dictionary holds under /Functions, so both constructors create that array
 * first. Calculate clips the input to the domain, picks a child by the bounds, maps the input into
 * that child's Encode pair and returns the child's result.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Defines PDF stitching function.
    /// </summary>
    public class PdfStitchingFunction : PdfFunction
    {
        /// <summary>
        /// Functions contained in current PdfStitchingFunction object.
        /// </summary>
        protected PdfFunctionCollection functions;

        /// <summary>
        /// Initializes a new instance of PdfStitchingFunction.
        /// </summary>
        internal PdfStitchingFunction(PdfCosDictionary dictionary) : base(dictionary)
        {
            // A loaded dictionary without /Functions gets an empty array stored back into it, so
            // the collection always wraps an array the dictionary itself holds.
            PdfCosArray functionsArray = this.FunctionCosDictionary[PdfNames.Functions] as PdfCosArray;

            if (functionsArray == null)
            {
                functionsArray = new PdfCosArray();
                this.FunctionCosDictionary[PdfNames.Functions] = functionsArray;
            }

            this.functions = new PdfFunctionCollection(functionsArray);
        }

        /// <summary>
        /// Initializes a new instance of PdfStitchingFunction.
        /// </summary>
        public PdfStitchingFunction() : base()
        {
            PdfCosArray functionsArray = new PdfCosArray();
            this.FunctionCosDictionary[PdfNames.Functions] = functionsArray;
            this.functions = new PdfFunctionCollection(functionsArray);
            // Function type 3 marks the dictionary as a stitching function.
            this.FunctionCosDictionary[PdfNames.FunctionType] = new PdfCosNumber(3);
        }

        /// <summary>
        /// PdfFunction collection that holds functions.
        /// </summary>
        public PdfFunctionCollection Functions
        {
            get
            {
                return functions;
            }
        }

        /// <summary>
        /// Array of function domain boundaries between subdomains.
        /// </summary>
        public double[] Bounds
        {
            get
            {
                double[] bounds = null;
                PdfCosArray boundsDictionary = this.FunctionCosDictionary[PdfNames.Bounds] as PdfCosArray;
                if (boundsDictionary != null)
                {
                    bounds = boundsDictionary.ToDoubleArray();
                }
                return bounds;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Bounds");
                }
                this.FunctionCosDictionary[PdfNames.Bounds] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Array of input value encode pairs.
        /// </summary>
        public double[] Encode
        {
            get
            {
                double[] encode = null;
                PdfCosArray encodeDictionary = this.FunctionCosDictionary[PdfNames.Encode] as PdfCosArray;
                if (encodeDictionary != null)
                {
                    encode = encodeDictionary.ToDoubleArray();
                }
                return encode;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Encode");
                }
                this.FunctionCosDictionary[PdfNames.Encode] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Calculates output of function according to specified input.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            int count = functions.Count;
            double[] bounds = this.Bounds;

            double[] domain = this.Domain;
            double[] encode = this.Encode;

            if (encode == null)
            {
                // Without /Encode, each child gets the pair 0 1, so its subdomain is stretched
                // onto [0, 1].
                encode = new double[2 * count];
                for (int i = 0; i < count; i++)
                {
                    encode[2 * i] = 0;
                    encode[2 * i + 1] = 1;
                }
            }

            double x = input[0] > domain[1] ? domain[1] : input[0] < domain[0] ? domain[0] : input[0];

            int k;
            // k becomes the first index whose bound exceeds x, or count - 1 when none does, so a
            // value equal to a bound goes to the upper subdomain. With domain [0, 1], Bounds [0.3,
            // 0.7] and three functions, x = 0.5 gives k = 1 and x = 0.7 gives k = 2.
            for (k = 0; k < count - 1; k++)
            {
                if (x < bounds[k]) break;
            }

            double f0, f1;

            // f0 and f1 are the ends of the chosen subdomain. The first runs from the domain start
            // to bounds[0], the last from bounds[count - 2] to the domain end, and a single
            // function covers the whole domain.
            if (k == 0 && count == 1)
            {
                f0 = domain[0];
                f1 = domain[1];
            }
            else if (k == 0)
            {
                f0 = domain[0];
                f1 = bounds[0];
            }
            else if (k == count - 1)
            {
                f0 = bounds[count - 2];
                f1 = domain[1];
            }
            else
            {
                f0 = bounds[k - 1];
                f1 = bounds[k];
            }

            // The encoded value is written back into input[0], so the caller's array changes
            // before it is passed to the chosen child. For k = 1 above, x is mapped from [0.3,
            // 0.7] onto encode[2] and encode[3].
            input[0] = MathUtils.Interpolate(x, f0, f1, encode[2 * k], encode[2 * k + 1]);

            return functions[k].Calculate(input);
        }
    }
}
