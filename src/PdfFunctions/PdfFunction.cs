using System;
using System.ComponentModel;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
	#region Sample functions

	#region Exponential function

	/// <summary>
	/// Represents an exponential function.
    /// </summary>
	public class PdfExponentialFunction : PdfFunction
	{
		#region Initialization

		internal PdfExponentialFunction(PdfCosDictionary source) : base(source) { }

		/// <summary>
		/// Initializes new instance of PdfExponentialFunction.
		/// </summary>
		public PdfExponentialFunction()
		{
			// Every constructor writes FunctionType 2 so the dictionary identifies itself as
			// exponential when written out.
			this.FunctionCosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		internal PdfExponentialFunction(bool dflt) : this()
		{
			// Default is one input over [0, 1], four outputs each clamped to [0, 1], linear
			// exponent and C0 all zeros; C1 stays unset.
			this.Domain = new double[] { 0, 1 };
			this.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
			this.Exponent = 1;
			this.C0 = new double[4];
			this.FunctionCosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		/// <summary>
		/// Initializes new instance of PdfExponentialFunction with specified parameters values.
		/// </summary>
		/// <param name="c0">First function parameter.</param>
		/// <param name="c1">Second function parameter.</param>
		/// <param name="exponent">Third function parameter.</param>
		public PdfExponentialFunction(double[] c0, double[] c1, int exponent)
		{
			this.C0 = c0;
			this.C1 = c1;
			this.Exponent = exponent;
			this.FunctionCosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		#endregion Initialization

		#region Public properties

		/// <summary>
		/// Gets or sets C0 parameter of the function as array of double precision floating-point values.
		/// </summary>
		public double[] C0
		{
			get
			{
				double[] res = null;
				PdfCosArray arr = this.FunctionCosDictionary[PdfNames.C0] as PdfCosArray;
				if (arr != null)
					res = arr.ToDoubleArray();
				return res;
			}
			set
			{
				// Assigning null writes null for C0, so the getter returns null and Calculate
				// falls back to zeros.
				if (value != null)
					this.FunctionCosDictionary[PdfNames.C0] = new PdfCosArray(value);
				else
					this.FunctionCosDictionary[PdfNames.C0] = null;
			}
		}

		/// <summary>
		/// Gets or sets C1 parameter of the function as array of double precision floating-point values.
		/// </summary>
		public double[] C1
		{
			get
			{
				double[] res = null;
				PdfCosArray arr = this.FunctionCosDictionary[PdfNames.C1] as PdfCosArray;
				if (arr != null)
					res = arr.ToDoubleArray();
				return res;
			}
			set
			{
				if (value != null)
					this.FunctionCosDictionary[PdfNames.C1] = new PdfCosArray(value);
				else
					this.FunctionCosDictionary[PdfNames.C1] = null;
			}
		}

		/// <summary>
		/// Gets or sets the exponent of the function.
		/// </summary>
		public double Exponent
		{
			// When /N is missing the exponent reads as 0, so every input maps to C1 in Calculate.
			get { return this.FunctionCosDictionary.GetKeyValueAsNumber("/N", 0); }
			set { this.FunctionCosDictionary[PdfNames.N] = new PdfCosNumber(value); }
		}

		#endregion Public properties

		#region Internal properties

		internal override int OutputCount
		{
			get
			{
				// Output count comes from Range when set, then from C0, then C1, and is 1 when
				// none is present.
				int range = base.OutputCount;
				if (range == 0)
				{
					double[] arr = this.C0;
					if (arr != null)
						range = arr.Length;
					else
					{
						arr = this.C1; 
						if (arr != null)
							range = arr.Length;
						else
							range = 1;
					}
				}
				return range;
			}
		}

		#endregion Internal properties

		#region Public methods

		/// <summary>
		/// Evaluates output values of the function for specified input value.
		/// </summary>
		/// <param name="input">The input value.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{
			int n = this.OutputCount;

			double[] co = this.C0;
			if (co == null)
				co = new double[n];
			double[] c1 = this.C1;
			if (c1 == null)
				c1 = Enumerable.Repeat(1.0, n).ToArray();
			double[] r = this.Range;
			if (r == null)
			{
				// With no Range each output is clamped to [0, 1]; for n = 3 that is {0,1,0,1,0,1}.
				r = new double[2 * n];
				for (int i = 0; i < r.Length; i += 2)
				{
					r[i] = 0;
					r[i + 1] = 1;
				}
			}
			double[] d = Domain;
			double exp = this.Exponent;
			// Only the first input is used; it is clamped to the first Domain pair and raised to
			// the exponent. A null Domain throws here.
			double ipow = Math.Pow(input[0] > d[1] ? d[1] : input[0] < d[0] ? d[0] : input[0], exp);

			double[] result = new double[n];
			for (int i = 0; i < n; i++)
			{
				// Linear blend from C0 toward C1 by the powered input: C0 0.2, C1 1.0 and ipow 0.5
				// give 0.6, then clamped to that output's Range pair.
				result[i] = co[i] + ipow * (c1[i] - co[i]);
				result[i] = result[i] > r[2 * i + 1] ? r[2 * i + 1] : result[i] < r[2 * i] ? r[2 * i] : result[i];
			}

			return result;
        }
        #endregion Public methods
    }

	#endregion Exponential function

	#endregion Sample functions

	#region Base

	/// <summary>
	/// Base class for functions binding variables together.
	/// </summary>
	public abstract class PdfFunction
	{
		#region Constructor

		/// <summary>
		/// Initializes new instance of PdfFunction as wrapper of provided dictionary.
		/// </summary>
		/// <param name="container">Source dictionary container.</param>
		internal PdfFunction(PdfCosDictionary container)
		{
			this.m_container = container;
		}

		/// <summary>
		/// Initializes new instance of PdfFunction.
		/// </summary>
		public PdfFunction()
		{
			this.m_container = new PdfCosDictionaryContainer();
		}

		#endregion Constructor

		#region Internal properties

		internal PdfCosDictionary FunctionCosDictionary
		{
			get { return this.m_container; }
			set { this.m_container = value; }
		}

		internal int InputCount
		{
			// Input count is half the Domain length, and 0 when Domain is missing.
			get { return this.Domain == null ? 0 : this.Domain.Length / 2; }
		}

		internal virtual int OutputCount
		{
			get { return this.Range == null ? 0 : this.Range.Length / 2; }
		}

		#endregion Internal properties

		#region Public properties

		/// <summary>
		/// Gets or sets domain of the function as array of double precision floating-point values.
		/// </summary>
		public double[] Domain
		{
			get
			{
				double[] res = null;
				PdfCosArray arr = this.FunctionCosDictionary[PdfNames.Domain] as PdfCosArray;
				if (arr != null)
					res = arr.ToDoubleArray();
				return res;
			}
			set
			{
				// Domain cannot be removed, only replaced; Range may be cleared with null.
				if (value == null)
					throw new ArgumentNullException("Domain");
				this.FunctionCosDictionary[PdfNames.Domain] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets range of the function as array of double precision floating-point values.
        /// </summary>
        public double[] Range
        {
            get
            {
                double[] res = null;
                PdfCosArray arr = this.FunctionCosDictionary[PdfNames.Range] as PdfCosArray;
                if (arr != null)
                    res = arr.ToDoubleArray();
                return res;
            }
            set
            {
                if (value != null)
                    this.FunctionCosDictionary[PdfNames.Range] = new PdfCosArray(value);
                else
                    this.FunctionCosDictionary[PdfNames.Range] = null;
            }
        }

		#endregion Public properties

		#region Public methods

		/// <summary>
		/// Creates proper instance of PdfFunction from provided PdfCosDictionary.
		/// </summary>
		/// <param name="cosFunction">PdfCosDictionary to wrap.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
		{
			PdfFunction function = null;
			// A missing /FunctionType reads as -1; it and any unhandled type return null, so
			// callers must check the result.
			switch (cosFunction.GetKeyValueAsInt("/FunctionType", -1))
			{
				case 0:
					function = new PdfSampleFunction(cosFunction);
					break;
				case 2:
					function = new PdfExponentialFunction(cosFunction);
					break;
				case 3:
					function = new PdfStitchingFunction(cosFunction);
					break;
				case 4:
					function = new PdfPostScriptFunction(cosFunction);
					break;
			}
			return function;
		}

		/// <summary>
		/// Evaluates output values for specified input values.
		/// </summary>
		/// <param name="input">Array of function input values.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "RUP")]
		public virtual double[] Calculate(double[] input)
		{
			// The base class cannot be evaluated; only subclasses that override this return
			// values.
			throw new NotSupportedException();
		}

		#endregion Public methods

		#region Private members

		PdfCosDictionary m_container;

		#endregion Private members

	}

	#endregion Base
}
