using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PDF list box field widget.
	/// </summary>
	public class PdfListBoxWidget : PdfFieldWidget
	{
		// a paramaterless constructor
		public PdfListBoxWidget() { }

		// constructor that takes in a PdfCosDictionary
		internal PdfListBoxWidget(PdfCosDictionary widgetDictionary)
			: base(widgetDictionary)
		{ }

		/// <summary>
		/// Gets the PDF form list box field .
		/// </summary>
		internal PdfListBoxField ListBoxField
		{
			get { return this.Field as PdfListBoxField; }
		}
		// a method to create this.NormalAppearance according to settings.
		internal override void CreateAppearanceStream()
		{
			// When this test is true, no appearance is built and any previous NormalAppearance is
			// left in place.
			if (this.RawRectangle.IsEmpty)
			{
				return;
			}

			// Create appearance.
			PdfStandardRectangle rect = this.RawRectangle;
			double width = rect.Width;
			double height = rect.Height;

			// check for rotation
			int rot = Rotation;
			// At a quarter or three-quarter turn the box is drawn in its own frame, so width and
			// height swap.
			if (rot == 90 || rot == 270 || rot == -90 || rot == -270)
			{
				double temp = width;
				width = height;
				height = temp;
			}

			this.NormalAppearance = new PdfAnnotationAppearance(width, height);
			this.NormalAppearance.Graphics.ResetContent();

			// create the appearance matrix.
			PdfCosArray matrixContainer = CreateRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = matrixContainer;

			// create a border and a backcolor
			DrawWidgetBackground(appearance);

			// calculate bounds after BackColor and BorderColor has been set.
			// e[0], e[1], e[2], e[3] contain border widths in this order: left, bottom, right, top.
			double[] e = DrawWidgetBorder(appearance, false);
			// The clip area is the rectangle inside the borders. For example, a 100x50 box with
			// 1-point borders gives a 98x48 area starting at (1, 1).
			WindowScope.WriteRotatedRectangle(appearance.Graphics.CurrentStream.InternalStream, e[0], e[1], width - e[0] - e[2], height - e[1] - e[3], 0);
			
			WindowScope.WriteClip(appearance.Graphics.CurrentStream.InternalStream);

			// Without a font no text can be drawn, so only the border and background are produced.
			if (Font == null)
				return;

			// Create DR dictionary for font.			
			PdfCosDictionary drDictionary = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
			if (drDictionary == null)
			{
				drDictionary = new PdfCosDictionary();
				AnnotationDictionary[PdfNames.DR] = drDictionary;
			}

			PdfCosDictionary formFontDictionary = new PdfCosDictionary();
			drDictionary[PdfNames.Font] = formFontDictionary;
			// The same font entry is placed in the form DR and in the stream resources, so the DA
			// string and the content stream resolve the same name.
			formFontDictionary[Font.BaseFontNameWithoutSubset] = Font.FontCosDictionary;

			string daStr = BuildDefaultAppearance(Font, TextColor);

			AnnotationDictionary[PdfNames.DA] = new PdfCosString(daStr);

			// Create resources dictionary for content stream
			PdfCosDictionary resourceDictionary = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resourceDictionary == null)
			{
				resourceDictionary = new PdfCosDictionary();
				appearance.ContentStreamContainer[PdfNames.Resources] = resourceDictionary;
			}

			PdfCosDictionary fontDictionary = resourceDictionary[PdfNames.Font] as PdfCosDictionary;
			if (fontDictionary == null)
			{
				fontDictionary = new PdfCosDictionary();
				resourceDictionary[PdfNames.Font] = fontDictionary;
			}

			fontDictionary[Font.BaseFontNameWithoutSubset] = Font.FontCosDictionary;

			PdfCosArray procsetArray = new PdfCosArray();
			procsetArray.Add(PdfNames.PDF);
			procsetArray.Add(PdfNames.Text);
			procsetArray.Add(PdfNames.ImageC);
			procsetArray.Add(PdfNames.ImageB);
			procsetArray.Add(PdfNames.ImageI);

			resourceDictionary[PdfNames.ProcSet] = procsetArray;

			//factor to add leading to line space
			double leadingFactor = 1.2f;
			//leading to add to line space
			double lineSpace = Font.Size * leadingFactor;

			//we need to start the first line equal to its visible height from the top
			double firstY = height - e[3] - Font.Size;
			// If the box is shorter than one font size, the first line is set at 1 so it is not
			// placed below the box.
			if (firstY < 0)
			{
				firstY = 1;
			}

			//get how many lines can be revealed in the rectangle
			int revealLineCount = (int)(((height - e[1] - e[3])) / lineSpace);
			int listTopIdx = 0;
			int listBottomIdx = ListBoxField.Items.Count - 1;
			if (revealLineCount < ListBoxField.Items.Count)
			{
				if (ListBoxField.SelectedIndex != -1)
				{
					// A selection below the first page scrolls the view so that the selected item
					// is the bottom visible line; otherwise the view starts at item 0.
					if (ListBoxField.SelectedIndex >= revealLineCount)
					{
						//selected view page bottom
						listBottomIdx = ListBoxField.SelectedIndex;
						listTopIdx = listBottomIdx - revealLineCount + 1;
					}
					else
					{
						//selected view page top
						listBottomIdx = revealLineCount - 1;
					}

				}
				else
				{
					//not selected-show from 0
					listBottomIdx = revealLineCount - 1;
				}
			}

			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "/Tx BMC\n");
			//selected bars
			int[] selIdxs = ListBoxField.SelectedIndexes;
			// When only SelectedIndex is set, it alone is highlighted.
			if (selIdxs == null)
			{
				if (ListBoxField.SelectedIndex != -1)
				{
					selIdxs = new int[] { ListBoxField.SelectedIndex };
				}
			}

			if (selIdxs != null)
			{
				for (int i = 0; i < selIdxs.Length; i++)
				{
					int itemY = selIdxs[i] - listTopIdx;
					// Each bar is one line tall and drawn from the top down by its position
					// relative to the first visible item, across the full width.
					double selY = height - e[3] * 2 - lineSpace - itemY * lineSpace;
					PdfBrush selBrush = new PdfBrush(new PdfRgbColor(0, 0, 224));
					appearance.Graphics.DrawRectangle(selBrush, 0, selY, width, lineSpace);
				}
			}

			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "BT\n");
			string fontStr = BuildDefaultAppearance(Font, TextColor);
			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, fontStr);
			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "\n");
			double tmpXOffs = firstY;
			// The first Td is absolute, at the left inset and the first baseline; later Td moves
			// are relative, going one line down with no x shift.
			double tmpYOffs = System.Math.Max(e[0] * 2, 2);

			for (int i = listTopIdx; i <= listBottomIdx; i++)
			{
				FileHelper.WriteDoubles(appearance.Graphics.CurrentStream.InternalStream, tmpYOffs, tmpXOffs);
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "Td\n");

				byte[] txtBuf = Font.EncodeStringOperand(ListBoxField.Items[i].Name, false);
				appearance.Graphics.CurrentStream.InternalStream.Write(txtBuf, 0, txtBuf.Length);
				FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, " Tj\n");
				tmpYOffs = 0;
				tmpXOffs = -Font.Size * leadingFactor;
			}

			FileHelper.BatchBuildStream(appearance.Graphics.CurrentStream.InternalStream, "ET\nEMC\n");
			appearance.Graphics.CompressAndClose();
		}
	}
}
