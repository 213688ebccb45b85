using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents page settings used in PdfFlowDocument.
	/// </summary>
	public class PdfFlowPageDefaults
	{
		double _width;
		double _height;
		int _rotation;

		PdfFlowContentMargins _margins;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowPageDefaults"/> class. Find more information about page sizes including ISO sizes at http://www.iso.org 
		/// </summary>
		public PdfFlowPageDefaults() : this(612,792)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowPageDefaults"/> class.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public PdfFlowPageDefaults(double width, double height)
		{
			_width = width;
			_height = height;
			_rotation = 0;

			// Margins of 36 points, half an inch at 72 points per inch.
			_margins = new PdfFlowContentMargins(36);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowPageDefaults"/> class.
		/// </summary>
		/// <param name="source">The source.</param>
		public PdfFlowPageDefaults(PdfFlowPageDefaults source)
		{
			_width = source._width;
			_height = source._height;
			_rotation = source._rotation;

			// Margins are copied so the new defaults can change them without affecting the source.
			_margins = new PdfFlowContentMargins(source._margins);
		}

		/// <summary>
		/// Gets or sets the width of the page.
		/// </summary>
		/// <value>
		/// The width of the page.
		/// </value>
		public double Width
		{
			get
			{
				return _width;
			}
			// Width and height are stored without checks; zero or negative values are kept as
			// given.
			set
			{
				_width = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the page.
		/// </summary>
		/// <value>
		/// The height of the page.
		/// </value>
		public double Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
			}
		}

		/// <summary>
		/// Gets or sets the rotation of the page clock-wise.
		/// </summary>
		/// <value>
		/// The rotation of the page.
		/// </value>
		/// <exception cref="System.ArgumentOutOfRangeException">Rotation</exception>
		public int Rotation
		{
			get
			{
				return _rotation;
			}
			set
			{
				// Only quarter turns are accepted; any other value throws and the old value stays.
				if (value != 0 && value != 90 && value != 180 && value != 270)
				{
					throw new ArgumentOutOfRangeException("Rotation");
				}
				_rotation = value;
			}
		}

		/// <summary>
		/// Gets the margins of the page.
		/// </summary>
		/// <value>
		/// The margins of the page.
		/// </value>
		public PdfFlowContentMargins Margins
		{
			get
			{
				return _margins;
			}
		}
	}
}
