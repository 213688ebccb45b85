using System;
using System.ComponentModel;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Spatial;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Encapsulates a content stream for drawing a PDF form XObject.
	/// </summary>
	public class PdfFormXObject : PdfContentStreamContainer
	{

		/// <summary>
		/// Initializes a new instance of PdfFormXObject class.
		/// </summary>
		/// <param name="width">Width of form xobject.</param>
		/// <param name="height">Height of form xobject.</param>
		public PdfFormXObject(double width, double height) : base(new PdfCosStream())
		{
			this.contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
			this.contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

			// The box starts at the origin, so Width and Height read back exactly the width and
			// height passed in; e.g. 200 x 100 gives [0 0 200 100].
			PdfCosArray bbox = new PdfCosArray(new double[] { 0.0D, 0.0D, width, height });

			this.contentStreamContainer[PdfNames.BBox] = bbox;

			// The procedure set list is the same in every constructor that builds a fresh stream.
			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(new PdfCosName("/PDF"));
			procSet.Add(new PdfCosName("/Text"));
			procSet.Add(new PdfCosName("/ImageB"));
			procSet.Add(new PdfCosName("/ImageC"));

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;

			this.contentStreamContainer[PdfNames.Resources] = resources;


			this.graphics = new PdfGraphics(this);
			// The graphics writes into this same stream, so what is drawn becomes the form's
			// content.
			this.graphics.CurrentStream = this.contentStreamContainer as PdfCosStream;
			this.graphics.CurrentStream.InternalStream = new PdfBlockStream();
			// The content stream is prepared for the box before anything is drawn.
			WindowScope.WritePageRotationTransform(this.graphics.CurrentStream.InternalStream, 0.0D, 0.0D, width, height, 0);
		}




		/// <summary>
		/// Initializes a new instance of PdfFormXObject class.
		/// For internal use only.
		/// </summary>
		/// <param name="cosFormXObject">Underlying object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFormXObject(PdfCosStream cosFormXObject) : base(cosFormXObject)
		{
			// Only Subtype is forced on a loaded stream; Type, BBox and Resources are kept as
			// found.
			this.contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

			this.graphics = new PdfGraphics(this);
			this.graphics.CurrentStream = this.contentStreamContainer as PdfCosStream;


			// An existing Group entry is wrapped so TransparencyGroup reflects the loaded stream.
			PdfCosDictionary group = contentStreamContainer[PdfNames.Group] as PdfCosDictionary;

			if (group != null)
			{
				this.transparencyGroup = PdfGroupXObject.CreateGroup(group);
			}
		}


		/// <summary>
		/// Initializes a new instance of PdfFormXObject class.
		/// </summary>
		/// <param name="image">Image object.</param>
		internal PdfFormXObject(PdfImage image) : base(new PdfCosStream())
		{
			this.contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
			this.contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;


			// The box takes the image's logical size, which the orientation cases below rely on.
			double w = image.LogicalWidth;
			double h = image.LogicalHeight;

			PdfCosArray bbox = new PdfCosArray(new double[] { 0.0D, 0.0D, w, h });

			this.contentStreamContainer[PdfNames.BBox] = bbox;

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(new PdfCosName("/PDF"));
			procSet.Add(new PdfCosName("/Text"));
			procSet.Add(new PdfCosName("/ImageB"));
			procSet.Add(new PdfCosName("/ImageC"));

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;

			this.contentStreamContainer[PdfNames.Resources] = resources;


			this.graphics = new PdfGraphics(this);
			this.graphics.CurrentStream = this.contentStreamContainer as PdfCosStream;
			this.graphics.CurrentStream.InternalStream = new PdfBlockStream();
			WindowScope.WritePageRotationTransform(this.graphics.CurrentStream.InternalStream, 0.0D, 0.0D, w, h, 0);


			// The orientation is cleared to TopLeft while drawing so the rotation and flip chosen
			// here are not applied a second time; it is restored afterwards.
			PdfImageOrientation rval = image.Orientation;
			image.Orientation = PdfImageOrientation.TopLeft;

			switch (rval)
			{
				case PdfImageOrientation.TopLeft:
				// Unknown orientations are drawn as TopLeft.
				default:
					this.graphics.DrawImage(image, 0.0D, 0.0D, w, h);
					break;


				case PdfImageOrientation.TopRight:
					this.graphics.DrawImage(image, 0.0D, 0.0D, w, h, 0.0D, PdfFlipDirection.HorizontalFlip);
					break;


				// The image is anchored at the far corner (w, h) and turned 180 degrees so it
				// still fills [0 0 w h].
				case PdfImageOrientation.BottomRight:
					this.graphics.DrawImage(image, w, h, w, h, 180);
					break;


				case PdfImageOrientation.BottomLeft:
					this.graphics.DrawImage(image, w, h, w, h, 180, PdfFlipDirection.HorizontalFlip);
					break;


				case PdfImageOrientation.LeftTop:
					this.graphics.DrawImage(image, w, 0.0D, w, h, -90, PdfFlipDirection.HorizontalFlip);
					break;


				case PdfImageOrientation.RightTop:
					// For quarter turns the drawn width and height are swapped, so the turned
					// image fits the w by h box.
					this.graphics.DrawImage(image, w, 0.0D, h, w, -90);
					break;


				case PdfImageOrientation.RightBottom:
					this.graphics.DrawImage(image, 0.0D, h, w, h, 90, PdfFlipDirection.HorizontalFlip);
					break;


				case PdfImageOrientation.LeftBottom:
					this.graphics.DrawImage(image, 0.0D, h, h, w, 90);
					break;
			}

			// The caller's image keeps its orientation once drawing is done.
			image.Orientation = rval;
		}



		internal override void ResetToPdfCoordinates()
		{
			// These two transforms are applied in this order: a shift up by Height, then a flip of
			// the y axis. Together they map y to Height - y, so a top-left origin lands on the
			// bottom edge.
			WindowScope.WriteTransform(this.graphics.CurrentStream.InternalStream, 1.0D, 0.0D, 0.0D, 1.0D, 0.0D, this.Height);
			WindowScope.WriteTransform(this.graphics.CurrentStream.InternalStream, 1.0D, 0.0D, 0.0D, -1.0D, 0.0D, 0.0D);
		}

		/// <summary>
		/// The content stream is re-prepared from whatever box is stored now, so a box that was
		/// loaded or replaced is honoured.
		/// </summary>
		internal override void SetUpVisualCoordinates()
		{
			// A missing or malformed BBox makes this cast yield null and the reads below fail.
			PdfCosArray bbox = this.contentStreamContainer[PdfNames.BBox] as PdfCosArray;

			double llx = bbox.GetElementAsNumber(0);
			double lly = bbox.GetElementAsNumber(1);
			double urx = bbox.GetElementAsNumber(2);
			double ury = bbox.GetElementAsNumber(3);

			WindowScope.WritePageRotationTransform(this.graphics.CurrentStream.InternalStream, llx, lly, urx, ury, 0);
		}




		/// <summary>
		/// For internal use only.
		/// </summary>
        public PdfCosDictionary CosDictionary
		{
			get
			{
				return this.contentStreamContainer;
			}
		}


        /// <summary>
        /// Gets logical width of the form xobject.
        /// </summary>
		public virtual double Width
		{
			get
			{
				PdfCosArray bbox = this.contentStreamContainer[PdfNames.BBox] as PdfCosArray;

				double llx = bbox.GetElementAsNumber(0);

				double urx = bbox.GetElementAsNumber(2);


				// For a box [10 20 110 70] the width is 100.
				return urx - llx;
			}
		}


        /// <summary>
        /// Gets logical height of the form xobject.
        /// </summary>
        public virtual double Height
		{
			get
			{
				PdfCosArray bbox = this.contentStreamContainer[PdfNames.BBox] as PdfCosArray;

				double lly = bbox.GetElementAsNumber(1);

				double ury = bbox.GetElementAsNumber(3);

				return ury - lly;
			}
        }


        /// <summary>
        /// Gets graphics, for drawing.
        /// </summary>
        /// <see cref="PdfGraphics"/>
		public PdfGraphics Graphics
		{
			get
			{
				return this.graphics;
			}
		}


		/// <summary>
		/// Gets or sets measure conversion meta-data.
		/// </summary>
		public PdfMeasure Measure
		{
			get
			{
				return this.measure;
			}
			set
			{
				// Setting null removes the entry from the stream dictionary as well as the field.
				this.measure = value;

				if (this.measure != null)
				{
					this.contentStreamContainer[PdfNames.Measure] = this.measure.MeasureCosDictionary;
				}
				else
				{
					this.contentStreamContainer[PdfNames.Measure] = null;
				}
			}
		}


		/// <summary>
		/// Gets or sets point data.
		/// </summary>
		public PdfPointData PointData
		{
			get
			{
				return this.pointData;
			}
			set
			{
				this.pointData = value;

				if (this.pointData != null)
				{
					this.contentStreamContainer[PdfNames.PtData] = this.pointData.PointDataCosDictionary;
				}
				else
				{
					this.contentStreamContainer[PdfNames.PtData] = null;
				}
			}
		}


		/// <summary>
		/// Gets or sets a transparency group.
		/// </summary>
		public PdfGroupXObject TransparencyGroup
		{
			get
			{
				return this.transparencyGroup;
			}
			set
			{
				// The dictionary and the field are kept in step; null removes the Group entry.
				this.transparencyGroup = value;

				if (this.transparencyGroup != null)
				{
					this.contentStreamContainer[PdfNames.Group] = this.transparencyGroup.CosGroup;
				}
				else
				{
					this.contentStreamContainer[PdfNames.Group] = null;
				}
			}
		}



		/// <summary>
		/// Gets or sets the form xobject matrix, that maps the form's space into user space.
		/// If value is null, the default matrix will be used. The default matrix is Concat(S, T) where S scales by Width and Height of BBox and T translates by llx and lly of BBox.  
		/// </summary>
		public PdfMatrix Matrix
		{
			get
			{
				PdfMatrix rval = null;

				PdfCosArray matrix = contentStreamContainer[PdfNames.Matrix] as PdfCosArray;

				if (matrix != null)
				{
					// An array that does not hold exactly six numbers is reported as null, the
					// same as a missing matrix.
					if (matrix.Length == 6)
					{
						rval = new PdfMatrix(matrix.ToDoubleArray());
					}
				}

				return rval;
			}
			set
			{
				if (value != null)
				{
					// The six values are written in the order a b c d e f.
					this.contentStreamContainer[PdfNames.Matrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
				}
				else
				{
					this.contentStreamContainer[PdfNames.Matrix] = null;
				}
			}
		}



		/// <summary>
		/// Gets or sets a structure element that should be marked with form xobject.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get
			{
				return this.structureElement;
			}
			set
			{
				// Only the field is set; nothing is written to the stream dictionary.
				this.structureElement = value;
			}
		}



		private PdfGraphics graphics;
		private PdfMeasure measure;
		private PdfPointData pointData;
		private PdfGroupXObject transparencyGroup;
		private PdfStructureElement structureElement;

	}
}
