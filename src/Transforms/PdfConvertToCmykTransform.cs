/*
 * Rewrites a page's content-stream operators so that colours and images end up in DeviceCMYK.
 * TransformOperator is called once per operator and adds the result to the output list. It tracks
 * the stroke and fill colour spaces in force through each save and restore of the graphics state,
 * so that later colour operands can be read in the right space. Named colour spaces are resolved
 * through the current container's resources and cached per container. Inline images and image
 * XObjects are re-encoded as CMYK through ConvertImageToCmyk and CreateCmykImage, which share the
 * mTempValues scratch buffer with the operator conversions.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Transforms
{
	public class PdfConvertToCmykTransform : PdfPageTransform
	{
		#region PdfConvertToCmykTransform()

		/// <summary>
		/// Each stack starts with one gray entry, matching the PDF default colour space, so a
		/// colour set before any space operator is read as gray.
		/// </summary>
		public PdfConvertToCmykTransform()
		{
			mCurrentStrokeColorSpaceStack = new List<PdfColorSpace>();
			mCurrentStrokeColorSpaceStack.Add(new PdfGrayColorSpace());
			mCurrentFillColorSpaceStack = new List<PdfColorSpace>();
			mCurrentFillColorSpaceStack.Add(new PdfGrayColorSpace());
			mCurrentColorSpaces = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

			// Scratch output for every ConvertToRgbComponents call in this class, so its contents
			// only hold between a conversion and the next one.
			mTempValues = new double[8];
			mFirstExecute = true;
		}

		#endregion

		#region PdfPageTransform Members

		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// On the first operator of the run, both colours are set to DeviceCMYK black ahead of
			// the input, so drawing that relies on the initial state also uses CMYK.
			if (mFirstExecute)
			{
				var op1 = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
				output.Add(op1);
				var op2 = new PdfSetStrokeColorOperator(new double[] { 0, 0, 0, 1 });
				output.Add(op2);
				var op3 = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
				output.Add(op3);
				var op4 = new PdfSetFillColorOperator(new double[] { 0, 0, 0, 1 });
				output.Add(op4);
				mFirstExecute = false;
			}

			// The last entry of each list is the space for the current graphics state. A save
			// pushes the same object again, and a restore pops it, exposing the space that was in
			// force before the save.
			if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				mCurrentStrokeColorSpaceStack.Add(mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1]);
				mCurrentFillColorSpaceStack.Add(mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1]);
			}
			else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				mCurrentStrokeColorSpaceStack.RemoveAt(mCurrentStrokeColorSpaceStack.Count - 1);
				mCurrentFillColorSpaceStack.RemoveAt(mCurrentFillColorSpaceStack.Count - 1);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace ||
					 input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				// A space operator that can't be resolved leaves colorSpace null, so the operator
				// passes through unchanged and the stack keeps its old space.
				PdfColorSpace colorSpace = null;
				PdfCosName colorSpaceID = null;

				PdfSetStrokeColorSpaceOperator ssop = input as PdfSetStrokeColorSpaceOperator;
				if (ssop != null)
				{
					colorSpaceID = ssop.ColorSpaceID;
				}
				else
				{
					PdfSetFillColorSpaceOperator fsop = input as PdfSetFillColorSpaceOperator;
					colorSpaceID = fsop.ColorSpaceID;
				}

				// The cache is keyed first by content-stream container, because the same resource
				// name can mean different spaces in different containers.
				if (!mCurrentColorSpaces.ContainsKey(Context))
				{
					mCurrentColorSpaces[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
				}

				var colorSpaceCache = mCurrentColorSpaces[Context];

				if (colorSpaceCache.ContainsKey(colorSpaceID))
				{
					colorSpace = colorSpaceCache[colorSpaceID];
				}
				else if (colorSpaceID.Value == "/DeviceRGB" ||
						colorSpaceID.Value == "/DeviceCMYK" ||
						colorSpaceID.Value == "/DeviceGray" ||
						colorSpaceID.Value == "/Pattern")
				{
					colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceID);
				}
				else
				{
					var currentResources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (currentResources != null)
					{
						PdfCosDictionary currentColorSpaces = currentResources[PdfNames.ColorSpace] as PdfCosDictionary;
						if (currentColorSpaces != null)
						{
							PdfCosObject pdfCosColorSpace = currentColorSpaces[colorSpaceID];
							if (pdfCosColorSpace != null)
							{
								colorSpace = PdfColorSpace.CreateFromCosColorSpace(pdfCosColorSpace);
							}
						}
					}
				}

				if (colorSpace != null)
				{
					if (colorSpace.Type == PdfColorSpaceType.Indexed)
					{
						// Indexed spaces get Init here, so later ConvertToRgbComponents calls on this space
						// can read its colour table.
						colorSpace.Init();
					}

					// The stack keeps the original space so that later colour operands can be read
					// in it, while the emitted operator selects DeviceCMYK. A Pattern space keeps
					// its original operator so that pattern names stay valid.
					if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
					{
						mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1] = colorSpace;
						if (colorSpace.Type != PdfColorSpaceType.Pattern)
						{
							input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
						}
					}
					else
					{
						mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1] = colorSpace;
						if (colorSpace.Type != PdfColorSpaceType.Pattern)
						{
							input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
						}
					}

					// Only resolved spaces are cached, so an unresolved name is looked up again
					// each time it appears.
					colorSpaceCache[colorSpaceID] = colorSpace;
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
			{
				// Components start at zero, so a gray space yields only K, and a space type
				// outside Rgb, Cmyk and Gray yields 0 0 0 0. For example, gray 0.25 becomes
				// C=M=Y=0 and K=0.75.
				double[] components = new double[4];

				PdfSetStrokeColorOperator op = input as PdfSetStrokeColorOperator;
				// The operands are reduced through the current stroke space into mTempValues.
				// SpaceType then selects how those reduced values map to CMYK.
				mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].ConvertToRgbComponents(op.ColorComponents, 0, mTempValues, 0);

				if (mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Rgb)
				{
					PdfColorUtility.RgbToCmyk(mTempValues[0], mTempValues[1], mTempValues[2], out components[0], out components[1], out components[2], out components[3]);
				}
				else if (mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Cmyk)
				{
					for (int i = 0; i < components.Length; i++)
					{
						components[i] = mTempValues[i];
					}
				}
				else if (mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Gray)
				{
					components[3] = 1 - mTempValues[0];
				}

				input = new PdfSetStrokeColorOperator(components);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
			{
				// The fill counterpart of the stroke branch above: operands are read through the
				// top fill space and emitted as a CMYK fill colour.
				double[] components = new double[4];

				PdfSetFillColorOperator op = input as PdfSetFillColorOperator;
				mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].ConvertToRgbComponents(op.ColorComponents, 0, mTempValues, 0);

				if (mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Rgb)
				{
					PdfColorUtility.RgbToCmyk(mTempValues[0], mTempValues[1], mTempValues[2], out components[0], out components[1], out components[2], out components[3]);
				}
				else if (mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Cmyk)
				{
					for (int i = 0; i < components.Length; i++)
					{
						components[i] = mTempValues[i];
					}
				}
				else if (mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Gray)
				{
					components[3] = 1 - mTempValues[0];
				}

				input = new PdfSetFillColorOperator(components);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				double[] components = new double[4];

				PdfSetStrokeColorNOperator op = input as PdfSetStrokeColorNOperator;
				if (mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern)
				{
					mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].ConvertToRgbComponents(op.ColorComponents, 0, mTempValues, 0);

					if (mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Rgb)
					{
						PdfColorUtility.RgbToCmyk(mTempValues[0], mTempValues[1], mTempValues[2], out components[0], out components[1], out components[2], out components[3]);
					}
					else if (mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Cmyk)
					{
						for (int i = 0; i < components.Length; i++)
						{
							components[i] = mTempValues[i];
						}
					}
					else if (mCurrentStrokeColorSpaceStack[mCurrentStrokeColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Gray)
					{
						components[3] = 1 - mTempValues[0];
					}

					input = new PdfSetStrokeColorOperator(components);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
			{
				double[] components = new double[4];

				PdfSetFillColorNOperator op = input as PdfSetFillColorNOperator;
				if (mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern)
				{
					mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].ConvertToRgbComponents(op.ColorComponents, 0, mTempValues, 0);

					if (mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Rgb)
					{
						PdfColorUtility.RgbToCmyk(mTempValues[0], mTempValues[1], mTempValues[2], out components[0], out components[1], out components[2], out components[3]);
					}
					else if (mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Cmyk)
					{
						for (int i = 0; i < components.Length; i++)
						{
							components[i] = mTempValues[i];
						}
					}
					else if (mCurrentFillColorSpaceStack[mCurrentFillColorSpaceStack.Count - 1].SpaceType == PdfColorSpaceType.Gray)
					{
						components[3] = 1 - mTempValues[0];
					}

					input = new PdfSetFillColorOperator(components);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
			{
				PdfSetGrayStrokeOperator op = input as PdfSetGrayStrokeOperator;
				input = new PdfSetCmykStrokeOperator(0, 0, 0, 1 - op.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
			{
				PdfSetGrayFillOperator op = input as PdfSetGrayFillOperator;
				input = new PdfSetCmykFillOperator(0, 0, 0, 1 - op.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
			{
				PdfSetRgbStrokeOperator op = input as PdfSetRgbStrokeOperator;
				double[] rgb = { op.R, op.G, op.B };

				double[] cmyk = new double[4];
				PdfColorUtility.RgbToCmyk(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);

				input = new PdfSetCmykStrokeOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
			{
				PdfSetRgbFillOperator op = input as PdfSetRgbFillOperator;
				double[] rgb = { op.R, op.G, op.B };

				double[] cmyk = new double[4];
				PdfColorUtility.RgbToCmyk(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);

				input = new PdfSetCmykFillOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
			}
			else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
			{
				PdfBeginImageDataOperator op = input as PdfBeginImageDataOperator;
				PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(op.ImageDictionary[PdfNames.ColorSpace]);
				if (colorSpace != null)
				{
					if (colorSpace.Type != PdfColorSpaceType.Gray && op.ImageData != null)
					{
						PdfCosStream imageStream = new PdfCosStream(op.ImageDictionary.BackingDictionary);
						imageStream.InternalStream = new PdfBlockStream();
						imageStream.InternalStream.Write(op.ImageData, 0, op.ImageData.Length);

						// compress is false so that the result holds uncompressed bytes, which are
						// copied back into the operator. Filter and DecodeParms are then cleared,
						// because they no longer describe that data.
						var transformedImage = ConvertImageToCmyk(imageStream, colorSpace, false);
						op.ImageData = (transformedImage.DecodedStream as PdfBlockStream).ToArray();
						op.ImageDictionary[PdfNames.ColorSpace] = transformedImage[PdfNames.ColorSpace];
						op.ImageDictionary[PdfNames.Filter] = null;
						op.ImageDictionary[PdfNames.DecodeParms] = null;
					}
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfDisplayImageXObjectOperator op = input as PdfDisplayImageXObjectOperator;
				if (op != null)
				{
					var currentResources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (currentResources != null)
					{
						PdfCosDictionary currentXObjects = currentResources[PdfNames.XObject] as PdfCosDictionary;
						if (currentXObjects != null)
						{
							PdfCosStream imageStream = currentXObjects[op.ImageID] as PdfCosStream;
							if (imageStream != null)
							{
								PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(imageStream[PdfNames.ColorSpace]);
								if (colorSpace != null)
								{
									// Gray and CMYK images are left alone. All other spaces,
									// including Indexed ones, go through ConvertImageToCmyk with
									// Flate compression.
									if (colorSpace.Type != PdfColorSpaceType.Gray &&
										colorSpace.Type != PdfColorSpaceType.Cmyk)
									{
										var transformedImage = ConvertImageToCmyk(imageStream, colorSpace, true);
										currentXObjects[op.ImageID] = transformedImage;
									}
								}
							}
						}
					}
				}
			}

			// Each branch either replaces input or leaves it, and exactly one operator is added
			// per input, plus the four set-up operators on the first call.
			output.Add(input);
		}

		protected override void CleanUp()
		{
			var currentResources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Both stacks are indexed only at Count - 1, so they rely on every restore being preceded
		/// by a matching save.
		/// </summary>
		private List<PdfColorSpace> mCurrentFillColorSpaceStack;
		private List<PdfColorSpace> mCurrentStrokeColorSpaceStack;
		private double[] mTempValues;
		private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> mCurrentColorSpaces;
		private bool mFirstExecute;

		/// <summary>
		/// An Indexed image keeps its sample data, and only its palette is changed: RGB entries are
		/// converted to CMYK bytes, and the same image stream is returned. Any other image is
		/// decoded and rebuilt as 8-bit DeviceCMYK, with its soft mask carried over. A soft mask's
		/// Matte colour is then converted as well.
		/// </summary>
		private PdfCosStream ConvertImageToCmyk(PdfCosStream image, PdfColorSpace imageColorSpace, bool compress)
		{
			PdfCosDictionary smask = image[PdfNames.SMask] as PdfCosDictionary;
			if (imageColorSpace.Type == PdfColorSpaceType.Indexed)
			{
				PdfIndexedColorSpace indexedColorSpace = imageColorSpace as PdfIndexedColorSpace;
				if (indexedColorSpace.BaseColorSpace.SpaceType != PdfColorSpaceType.Gray &&
					indexedColorSpace.BaseColorSpace.SpaceType != PdfColorSpaceType.Cmyk)
				{
					// Init must run before ColorTableDouble is read. The table is read as RGB
					// triples: a 256-entry palette of 768 values gives 256 colours and a 1024-byte
					// CMYK table.
					indexedColorSpace.Init();
					double[] rgbColorTable = indexedColorSpace.ColorTableDouble;
					int cmykColorsCount = rgbColorTable.Length / 3;
					double[] cmyk = new double[4];
					byte[] cmykColorTable = new byte[cmykColorsCount * 4];

					for (int i = 0; i < cmykColorsCount; i++)
					{
						PdfColorUtility.RgbToCmyk(rgbColorTable[3 * i], rgbColorTable[3 * i + 1], rgbColorTable[3 * i + 2],
														out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
						// Each value is scaled to 0..255 and rounded by adding 0.5 before
						// truncation; for example 0.5 gives 128.
						cmykColorTable[4 * i] = (byte)(cmyk[0] * 255 + 0.5);
						cmykColorTable[4 * i + 1] = (byte)(cmyk[1] * 255 + 0.5);
						cmykColorTable[4 * i + 2] = (byte)(cmyk[2] * 255 + 0.5);
						cmykColorTable[4 * i + 3] = (byte)(cmyk[3] * 255 + 0.5);
					}

					indexedColorSpace.BaseColorSpace = new PdfCmykColorSpace();
					indexedColorSpace.ColorTable = cmykColorTable;
				}
			}
			else
			{
				PdfVisualImage imageInfo = PdfImageDecoder.DecodeImage(image, true);
				// Only 8-bit samples are converted; an image at any other depth is left as it is.
				if (imageInfo.BitsPerComponent != 8)
				{
					return image;
				}
				image = CreateCmykImage(imageInfo, compress);
				// The new stream is built without a soft mask, so the original /SMask entry is set
				// on it again.
				image[PdfNames.SMask] = smask;
			}

			if (smask != null)
			{
				PdfCosArray matteColor = smask[PdfNames.Matte] as PdfCosArray;
				if (matteColor != null)
				{
					// A Matte colour is given in the image's colour space and has to describe the
					// same colour as the new CMYK samples, so it is converted too.
					smask[PdfNames.Matte] = ConvertColorToCmyk(matteColor, imageColorSpace);
				}
			}

			return image;
		}

		/// <summary>
		/// Builds an 8-bit DeviceCMYK image stream from the decoded samples, converting one pixel
		/// at a time.
		/// </summary>
		private PdfCosStream CreateCmykImage(PdfVisualImage info, bool compress)
		{
			// workBytes and workBuffer are the same array. Each pixel's input bytes are
			// overwritten by its four output bytes, so the buffer must hold at least the larger of
			// the component count and four.
			byte[] workBytes = workBuffer;
			PdfBlockStream decodedImageStream = new PdfBlockStream();

			int colorComponents = info.ColorSpace.ColorComponentCount;

			// Samples are converted only at 8 bits per component; the caller leaves images at any
			// other depth unconverted.
			if (info.BitsPerComponent == 8)
			{
				double[] components = new double[colorComponents];
				double[] cmyk = new double[4];

				// The loop reads exactly one pixel per pass and stops at the first short read, so
				// a partial pixel at the end of the data is dropped.
				while (info.ImageStream.Read(workBuffer, 0, colorComponents) == colorComponents)
				{
					for (int i = 0; i < colorComponents; i++)
					{
						// Bytes are normalised to 0..1 before conversion; for example 204 becomes
						// 0.8.
						components[i] = workBytes[i] / (double)255;
					}

					info.ColorSpace.ConvertToRgbComponents(components, 0, mTempValues, 0);
					if (info.ColorSpace.SpaceType == PdfColorSpaceType.Rgb)
					{
						PdfColorUtility.RgbToCmyk(mTempValues[0], mTempValues[1], mTempValues[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
					}
					else if (info.ColorSpace.SpaceType == PdfColorSpaceType.Cmyk)
					{
						for (int i = 0; i < cmyk.Length; i++)
						{
							cmyk[i] = mTempValues[i];
						}
					}
					else if (info.ColorSpace.SpaceType == PdfColorSpaceType.Gray)
					{
						// C, M and Y are reset here because the cmyk array is reused from pixel to
						// pixel.
						cmyk[0] = cmyk[1] = cmyk[2] = 0;
						cmyk[3] = 1 - mTempValues[0];
					}

					workBytes[0] = (byte)(cmyk[0] * 255 + 0.5);
					workBytes[1] = (byte)(cmyk[1] * 255 + 0.5);
					workBytes[2] = (byte)(cmyk[2] * 255 + 0.5);
					workBytes[3] = (byte)(cmyk[3] * 255 + 0.5);
					decodedImageStream.Write(workBytes, 0, 4);
				}
			}

			// The position is rewound so that deflating or later reading starts at the first
			// sample.
			decodedImageStream.Position = 0;
						
			PdfCosStream imageDictionary = new PdfCosStream();
			imageDictionary[PdfNames.Type] = PdfNames.XObject;
			imageDictionary[PdfNames.Subtype] = PdfNames.Image;
			imageDictionary[PdfNames.Width] = new PdfCosNumber(info.Width);
			imageDictionary[PdfNames.Height] = new PdfCosNumber(info.Height);
			imageDictionary[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
			imageDictionary[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
			// When compression is requested the data is Flate-encoded and the Filter entry is set
			// to match. Otherwise the block stream is stored raw, as the inline-image path
			// expects.
			if (compress)
			{
				imageDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
				imageDictionary.InternalStream = PluginHelper.DeflateData(decodedImageStream);
			}
			else
			{
				imageDictionary.InternalStream = decodedImageStream;
			}

			return imageDictionary;
		}

		/// <summary>
		/// Converts one colour from the given space to a four-element CMYK array through
		/// mTempValues. Gray [0.3] gives [0 0 0 0.7].
		/// </summary>
		private PdfCosArray ConvertColorToCmyk(PdfCosArray actualComponents, PdfColorSpace actualColorSpace)
		{
			double[] components = new double[4];
			double[] componentValues = actualComponents.ToDoubleArray();
			actualColorSpace.ConvertToRgbComponents(componentValues, 0, mTempValues, 0);

			if (actualColorSpace.SpaceType == PdfColorSpaceType.Rgb)
			{
				PdfColorUtility.RgbToCmyk(mTempValues[0], mTempValues[1], mTempValues[2], out components[0], out components[1], out components[2], out components[3]);
			}
			else if (actualColorSpace.SpaceType == PdfColorSpaceType.Cmyk)
			{
				for (int i = 0; i < components.Length; i++)
				{
					components[i] = mTempValues[i];
				}
			}
			else if (actualColorSpace.SpaceType == PdfColorSpaceType.Gray)
			{
				components[0] = components[1] = components[2] = 0;
				components[3] = 1 - mTempValues[0];
			}

			return new PdfCosArray(components);
		}

		#endregion
	}
}
