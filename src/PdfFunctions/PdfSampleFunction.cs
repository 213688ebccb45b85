using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Defines PDF sampled function.
	/// </summary>
	public class PdfSampleFunction : PdfFunction
	{
		/// <summary>
		/// Decoded samples scaled to 0..1. They are filled on the first Calculate and reused on
		/// later calls.
		/// </summary>
		private double[] samples;

		/// <summary>
		/// Initializes a new instance of PdfSampleFunction.
		/// </summary>
		internal PdfSampleFunction(PdfCosDictionary dictionary) : base(dictionary)
		{
		}

		/// <summary>
		/// Initializes a new instance of PdfSampleFunction.
		/// </summary>
		public PdfSampleFunction() : base(new PdfCosStream())
		{
			// Function type 0 marks a sampled function in PDF.
			FunctionCosDictionary[PdfNames.FunctionType] = new PdfCosNumber(0);
		}

		/// <summary>
		/// Initializes a new instance of PdfSampleFunction.
		/// </summary>
		/// <param name="size">Number of samples in each input dimension.</param>
		/// <param name="bitsPerSample">The number of bits used to represent each sample. </param>
		/// <param name="interpolationMode">The order of interpolation between samples.</param>
		/// <param name="encode">Linear mapping of input values into the domain of the function's sample table.</param>
		/// <param name="decode">Linear mapping of sample values into the range of function result.</param>
		/// <param name="samples">Array of sample data represented as 8-bit unsigned integers.</param>
		/// <exception cref="System.ArgumentNullException">size or samples is null.</exception>
		public PdfSampleFunction(int[] size, int bitsPerSample, PdfFunctionInterpolationMode interpolationMode, double[] encode, double[] decode, byte[] samples) : this()
		{
			this.Size = size;
			this.BitsPerSample = bitsPerSample;
			this.InterpolationMode = interpolationMode;
			this.Encode = encode;
			this.Decode = decode;
			this.Samples = samples;
		}

		/// <summary>
		/// Array of sample data.
		/// </summary>
		public byte[] Samples
		{
			get
			{
				// Returns the raw stream bytes, not the decoded values held in samples.
				return (this.FunctionCosDictionary as PdfCosStream).Stream;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Samples");
				}
				(this.FunctionCosDictionary as PdfCosStream).Stream = value;
			}
		}

		/// <summary>
		/// Array of values, each value specifies number of samples in each input dimension of the sample table.
		/// </summary>
		public Int32[] Size
		{
			get
			{
				Int32[] size = null;
				PdfCosArray sizeDictionary = this.FunctionCosDictionary[PdfNames.Size] as PdfCosArray;
				if (sizeDictionary != null)
				{
					size = sizeDictionary.ToIntArray();
				}
				return size;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Size");
				}
				this.FunctionCosDictionary[PdfNames.Size] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Linear mapping of input values into the domain of the function's sample table.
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
				if (value != null)
				{
					this.FunctionCosDictionary[PdfNames.Encode] = new PdfCosArray(value);
				}
				else
				{
					this.FunctionCosDictionary[PdfNames.Encode] = null;
				}
			}
		}

		/// <summary>
		/// Linear mapping of sample values into the range of function result.
		/// </summary>
		public double[] Decode
		{
			get
			{
				double[] decode = null;
				PdfCosArray decodeDictionary = this.FunctionCosDictionary[PdfNames.Decode] as PdfCosArray;
				if (decodeDictionary != null)
				{
					decode = decodeDictionary.ToDoubleArray();
				}
				return decode;
			}
			set
			{
				if (value != null)
				{
					this.FunctionCosDictionary[PdfNames.Decode] = new PdfCosArray(value);
				}
				else
				{
					this.FunctionCosDictionary[PdfNames.Decode] = null;
				}
			}
		}

		/// <summary>
		/// Indicates number of bits used to represent each sample.
		/// </summary>
		public int BitsPerSample
		{
			get
			{
				// Defaults to 0 when absent. ReadSamples reads nothing for a width it does not
				// list, so every sample stays 0.
				return this.FunctionCosDictionary.GetKeyValueAsInt("/BitsPerSample", 0);
			}
			set
			{
				this.FunctionCosDictionary[PdfNames.BitsPerSample] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Indicates interpolation mode.
		/// </summary>
		public PdfFunctionInterpolationMode InterpolationMode
		{
			get
			{
				// Defaults to 1 when /Order is absent.
				return (PdfFunctionInterpolationMode)this.FunctionCosDictionary.GetKeyValueAsInt("/Order", 1);
			}
			set
			{
				this.FunctionCosDictionary[PdfNames.Order] = new PdfCosNumber((int)value);
			}
		}

		/// <summary>
		/// Calculates output of function according to specified input.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{
			if (this.samples == null)
			{
				ReadSamples();
			}

            // These arrays have room for at most 32 input dimensions.
            int[] indexLow = new int[32];
            int[] indexHigh = new int[32];
            int[] mult = new int[32];
            double[] wj = new double[32];

			int[] size = this.Size;

			int m = this.InputCount;
			int n = this.OutputCount;

			double[] output = new double[n];

			double[] d = this.Domain;
			double[] r = this.Range;

			var encode = this.Encode;
			if (encode == null)
			{
				// By default, each input's Domain maps onto the whole sample axis. For example,
				// Size 5 gives Encode 0..4.
				encode = new double[2 * m];
				for (int i = 0; i < m; i++)
				{
					encode[2 * i] = 0;
					encode[2 * i + 1] = size[i] - 1;
				}
			}
			var decode = this.Decode;
			if (decode == null)
			{
				// By default, Decode equals Range.
				decode = new double[2 * n];
				for (int i = 0; i < n; i++)
				{
					decode[2 * i] = r[2 * i];
					decode[2 * i + 1] = r[2 * i + 1];
				}
			}

			for (int i = 0; i < m; i++)
			{
				//   vj = Clip(input[j], Domain)
				double vj = input[i] > d[2 * i + 1] ? d[2 * i + 1] : input[i] < d[2 * i] ? d[2 * i] : input[i];

				//   ej = Interpolate(vj, Domain[2*j], Domain[2*j+1], Encode[2*j], Encode[2*j+1])
				vj = MathUtils.Interpolate(vj, d[2 * i], d[2 * i + 1], encode[2 * i], encode[2 * i + 1]);

				//   ej = Clip(ej, 0, Size[j] − 1)
				vj = vj > size[i] - 1 ? size[i] - 1 : vj < 0 ? 0 : vj;

				//   ej0 = floor(ej)
				indexLow[i] = (int)System.Math.Floor(vj);

				//   ej1 = ceiling(ej)
				indexHigh[i] = (int)System.Math.Ceiling(vj);

				//   fj = ej - ej0
				wj[i] = vj - indexLow[i];
			}
			// mult[i] is the stride of input i in the table. Outputs are interleaved, and the
			// first input varies fastest. For example, n = 3 and Size [4, 5] give mult [3, 12], so
			// output k of sample (i0, i1) is at i0*3 + i1*12 + k.
			mult[0] = n;
			for (int i = 1; i < m; i++)
			{
				mult[i] = mult[i - 1] * size[i - 1];
			}
			for (int k = 0; k < n; k++)
			{
				if (m == 1)
				{
					// When ej is a whole number, the low and high indexes are equal and the weight
					// is 0, so both reads hit the same sample.
					double o1 = samples[indexLow[0] * n + k];
					double o2 = samples[indexHigh[0] * n + k];
					double resultK = o1 + (o2 - o1) * wj[0];

					// The 0..1 result is mapped through Decode and then clipped to Range.
					output[k] = MathUtils.Interpolate(resultK, 0, 1, decode[2 * k], decode[2 * k + 1]);
					output[k] = (output[k] > r[2 * k + 1]) ? r[2 * k + 1] : (output[k] < r[2 * k]) ? r[2 * k] : output[k];
				}
				else if (m == 2)
				{
					//outputk = (1 - fj[0]) * (1 - fj[1]) * s(k + mult[0] * (e00) + mult[1](e10)) +
					//          fj[0] * (1 - fj[1]) * s(k + mult[0] * (e01) + mult[1](e10)) +
					//          (1 - fj[0]) * fj[1] * s(k + mult[0] * (e00) + mult[1](e11)) +
					//          fj[0] * fj[1] * s(k + mult[0] * (e01) + mult[1](e11))


					int mult1 = mult[0];
					int mult2 = mult[1];

					double s1 = samples[indexLow[0] * mult1 + indexLow[1] * mult2 + k];
					double s2 = samples[indexHigh[0] * mult1 + indexLow[1] * mult2 + k];
					double s3 = samples[indexLow[0] * mult1 + indexHigh[1] * mult2 + k];
					double s4 = samples[indexHigh[0] * mult1 + indexHigh[1] * mult2 + k];

					double w1 = s1 + (s2 - s1) * wj[0];
					double w2 = s3 + (s4 - s3) * wj[0];
					double result = w1 + (w2 - w1) * wj[1];

					output[k] = MathUtils.Interpolate(result, 0, 1, decode[2 * k], decode[2 * k + 1]);
					output[k] = (output[k] > r[2 * k + 1]) ? r[2 * k + 1] : (output[k] < r[2 * k]) ? r[2 * k] : output[k];
				}
				else
				{
					// With three or more inputs, interpolation recurses from the last input down
					// to the first.
					double resultK = InterpolateSamples(samples, mult, indexLow, indexHigh, wj, m - 1, k);
					output[k] = MathUtils.Interpolate(resultK, 0, 1, decode[2 * k], decode[2 * k + 1]);
					output[k] = (output[k] > r[2 * k + 1]) ? r[2 * k + 1] : (output[k] < r[2 * k]) ? r[2 * k] : output[k];
				}
			}
			return output;
		}

		/// <summary>
		/// rk accumulates the offset from the higher dimensions plus k, and only j == 0 reads the
		/// table. Each call makes 2^(j+1) sample reads.
		/// </summary>
		private double InterpolateSamples(double[] samples, int[] mult, int[] lowIndex, int[] highIndex, double[] wi, int j, int rk)
		{
			int lowIdx = lowIndex[j] * mult[j] + rk;
			int highIdx = highIndex[j] * mult[j] + rk;

			double o1, o2;
			if (j == 0)
			{
				//j = 0
				o1 = samples[lowIdx];
				o2 = samples[highIdx];
			}
			else
			{
				o1 = InterpolateSamples(samples, mult, lowIndex, highIndex, wi, j - 1, lowIdx);
				o2 = InterpolateSamples(samples, mult, lowIndex, highIndex, wi, j - 1, highIdx);
			}
			return o1 + (o2 - o1) * wi[j];
		}

		private void ReadSamples()
		{
			int i;
			long count = 0;
			int n = this.OutputCount;
			int m = this.InputCount;
			int[] size = this.Size;

			count = n;
			for (i = 0; i < m; i++)
			{
				// A negative size is rejected. A zero size gives an empty table.
				if (size[i] < 0)
				{
					throw new InvalidDataException("Invalid sample table size.");
				}
				// count is a long so the product can be checked before the cast to int. For
				// example, n = 3 with Size [256, 256] gives 196608.
				count *= size[i];
				if (count > int.MaxValue)
				{
					throw new InvalidDataException("Sample table is too large.");
				}
			}

			PdfCosStream streamDictionary = (this.FunctionCosDictionary as PdfCosStream);
			Stream stm = streamDictionary.DecodedStream;

			int bitsPerSample = this.BitsPerSample;
			// This check applies only to seekable streams. A width of 0 is counted as 1 bit. For
			// example, 196608 samples at 8 bits need 196608 bytes remaining.
			if (stm.CanSeek && count * Math.Max(bitsPerSample, 1) > (stm.Length - stm.Position) * 8)
			{
				throw new InvalidDataException("Sample data is shorter than the sample table size.");
			}

			samples = new double[(int)count];
			BitStreamReader stream = new BitStreamReader(stm);

			double sample = 0;

			for (i = 0; i < count; i++)
			{
				// Each sample is scaled to 0..1 by dividing by 2^bits - 1. For example, a 4-bit
				// value of 8 becomes 8/15, about 0.533.
				switch (bitsPerSample)
				{
					case 1:
						sample = stream.ReadBits(1);
						break;
					case 2:
						sample = stream.ReadBits(2) / 3d;
						break;
					case 4:
						sample = stream.ReadBits(4) / 15d;
						break;
					case 8:
						// Widths of 8, 16, 24 and 32 read whole bytes straight from stm, most
						// significant byte first.
						sample = stm.ReadByte() / 255d;
						break;
					case 12:
						sample = stream.ReadBits(12) / ((1 << 12) - 1d);
						break;
					case 16:
						sample = (uint)((stm.ReadByte() << 8) | stm.ReadByte()) / ((1.0 * (1 << 16)) - 1);
						break;
					case 24:
						sample = ((uint)((stm.ReadByte() << 16) | (stm.ReadByte() << 8) | stm.ReadByte()) / ((1.0 * (1 << 24)) - 1));
						break;
					case 32:
						// The 32-bit value is cast to uint before dividing by uint.MaxValue, so it
						// cannot come out negative.
						sample = ((uint)((stm.ReadByte() << 24) | (stm.ReadByte() << 16) | (stm.ReadByte() << 8) | stm.ReadByte()) / ((1.0 * (uint.MaxValue))));
						break;
					default:
						break;
				}
				samples[i] = sample;
			}
		}
	}
}
