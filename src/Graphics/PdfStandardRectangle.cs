using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The values live in a COS array [LLX LLY URX URY], so changes reach the PDF object that
	/// shares that array.
	/// </summary>
	public class PdfStandardRectangle
	{

		private PdfCosArray m_cosArray;

		public PdfStandardRectangle()
		{
			// All zeros, which IsEmpty reports as empty.
			m_cosArray = new PdfCosArray(new double[4]);
		}

		/// <summary>
		///  Initializes a new instance of the rectangle class.
		/// </summary>
		public PdfStandardRectangle(double llx, double lly, double urx, double ury)
			: this(new[] { llx, lly, urx, ury })
		{

		}

		/// <summary>
		///  Initializes a new instance of the rectangle class.
		/// </summary>
		public PdfStandardRectangle(PdfPoint ll, PdfPoint ur)
			: this()
		{
			// The points are stored as given, without normalising, so LL may end up above or right
			// of UR.
			LL = ll;
			UR = ur;
		}

		/// <summary>
		///  Initializes a new instance of the rectangle class.
		/// </summary>
		public PdfStandardRectangle(PdfStandardRectangle rectangle)
			: this()
		{
			if (rectangle == null)
			{
				throw new System.ArgumentNullException("rectangle");
			}

			LL = rectangle.LL;
			UR = rectangle.UR;
		}

		internal PdfStandardRectangle(PdfCosArray cosArray)
		{
			var rect = cosArray.ToDoubleArray();

			// Generate rectangle that fulfill all PDF requirements.
			if (rect[0] > rect[2])
			{
				// Swaps the COS objects in the caller's array, so the source PDF array is
				// normalised in place.
				PdfCosObject temp = cosArray[0];
				cosArray[0] = cosArray[2];
				cosArray[2] = temp;
			}

			if (rect[1] > rect[3])
			{
				PdfCosObject temp = cosArray[1];
				cosArray[1] = cosArray[3];
				cosArray[3] = temp;
			}

			this.m_cosArray = cosArray;
		}

		internal PdfStandardRectangle(double[] rectangle)
		{
			// Generate rectangle that fulfill all PDF requirements.
			if (rectangle[0] > rectangle[2])
			{
				var temp = rectangle[0];
				rectangle[0] = rectangle[2];
				rectangle[2] = temp;
			}

			if (rectangle[1] > rectangle[3])
			{
				var temp = rectangle[1];
				rectangle[1] = rectangle[3];
				rectangle[3] = temp;
			}

			m_cosArray = new PdfCosArray(rectangle);
		}

		internal PdfCosArray CosArray
		{
			get { return m_cosArray; }
			set { m_cosArray = value; }
		}

		/// <summary>
		/// Rectangle Left coordinate (X).
		/// </summary>
		public double LLX
		{
			get { return m_cosArray.GetElementAsNumber(0); }
			internal set { m_cosArray[0] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// Rectangle Bottom coordinate (Y).
		/// </summary>
		public double LLY
		{
			get { return m_cosArray.GetElementAsNumber(1); }
			internal set { m_cosArray[1] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// Rectangle Left bottom point.
		/// </summary>
		public PdfPoint LL
		{
			get { return new PdfPoint(m_cosArray.GetElementAsNumber(0), m_cosArray.GetElementAsNumber(1)); }

			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("LL");
				}

				m_cosArray[0] = new PdfCosNumber(value.X);
				m_cosArray[1] = new PdfCosNumber(value.Y);
			}
		}

		/// <summary>
		/// Rectangle Right coordinate (X).
		/// </summary>
		public double URX
		{
			get { return m_cosArray.GetElementAsNumber(2); }
			internal set { m_cosArray[2] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// Rectangle Top coordinate (Y).
		/// </summary>
		public double URY
		{
			get { return m_cosArray.GetElementAsNumber(3); }
			internal set { m_cosArray[3] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// Rectangle Right upper point.
		/// </summary>
		public PdfPoint UR
		{
			get { return new PdfPoint(m_cosArray.GetElementAsNumber(2), m_cosArray.GetElementAsNumber(3)); }

			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("UR");
				}

				m_cosArray[2] = new PdfCosNumber(value.X);
				m_cosArray[3] = new PdfCosNumber(value.Y);
			}
		}

		/// <summary>
		/// Rectangle Width.
		/// </summary>
		public double Width
		{
			// May be negative when the corners were set without normalising.
			get { return URX - LLX; }
			internal set
			{
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("Width cannot be less than zero.");
				}
				// Keeps LLX fixed and moves the right edge.
				URX = LLX + value;
			}
		}

		/// <summary>
		/// Rectangle Height.
		/// </summary>
		public double Height
		{
			get { return URY - LLY; }
			internal set
			{
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("Height cannot be less than zero.");
				}
				URY = LLY + value;
			}
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]", LLX, LLY, URX, URY, Width, Height);
		}

		/// <summary>
		/// Defines if given point is in rectangle.
		/// </summary>
		/// <param name="point">The point that should be checked.</param>
		/// <returns>true if point resides inside the rectangle else false.</returns>
		public bool IsPointInRectangle(PdfPoint point)
		{
			if (point == null)
			{
				throw new System.ArgumentNullException("point");
			}

			return IsPointInRectangle(point.X, point.Y);
		}

		/// <summary>
		/// Defines if given point is in rectangle.
		/// </summary>
		/// <param name="x">X component of the point that should be checked.</param>
		/// <param name="y">Y component of the point that should be checked.</param>
		/// <returns>true if point resides inside the rectangle else false.</returns>
		public bool IsPointInRectangle(double x, double y)
		{
			// Edges count as inside.
			return x >= LLX && x <= URX && y >= LLY && y <= URY;
		}

		internal double[] GetDoubleArray()
		{
			return m_cosArray.ToDoubleArray();
		}

		internal bool IsEmpty
		{
			get
			{
				if (m_cosArray != null)
				{
					// Empty only when all four coordinates are zero; a zero-width rectangle
					// somewhere else is not empty.
					return (LLX == 0 && LLY == 0 && URX == 0 && URY == 0);
				}
				else
				{
					return true;
				}
			}
		}

		//Create rectangle from points
		internal PdfPoint[] RectFromPoints(PdfPoint[] pts)
		{
			return WindowScope.ClipPolygon(new[] { new PdfPoint(LLX, LLY), new PdfPoint(URX, URY) }, pts);
		}
	}
}
