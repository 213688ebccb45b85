/*
 * Models a PDF sound annotation as a view over its annotation dictionary plus a separate sound
 * stream kept under the /Sound key. The public constructor fills in a 20 by 20 black Note
 * annotation. The internal constructor wraps an already parsed dictionary and makes sure a sound
 * stream is present. Icon and color setters write their keys and then rebuild the appearance. The
 * sound settings (rate, channels, bits, encoding and data) write only to the sound stream and
 * leave the appearance alone.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a sound annotation.
	/// </summary>
	public class PdfSoundAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// This is the same object stored under /Sound, so writes through it land in the annotation
		/// dictionary; both constructors leave it non-null.
		/// </summary>
		private PdfCosStream _soundStream;

		/// <summary>
		/// Create a new instance of the PdfSoundAnnotation class.
		/// </summary>
		public PdfSoundAnnotation()
		{
			// New annotations start with the Note icon, a 20 by 20 rectangle at the origin and
			// black as the /C color.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Sound;
			AnnotationDictionary[PdfNames.Name] = PdfNames.Note;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 0, 0, 0 });

			// The stream starts empty and is attached before its /Type is set; the sound
			// properties later fill in /R, /C, /B, /E and the data.
			_soundStream = new PdfCosStream();
            AnnotationDictionary[PdfNames.Sound] = _soundStream;
			_soundStream[PdfNames.Type] = PdfNames.Sound;
			annotationType = PdfAnnotationType.Sound;

			NoZoom = true;
			NoRotate = true;
			Print = true;

			// The appearance is built last so that it sees the icon, rectangle and color set
			// above.
			CreateAppearanceStream();
		}

		internal PdfSoundAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.Sound;

			// A parsed dictionary may lack /Sound or hold a non-stream there; in either case a
			// fresh empty stream takes its place, so the sound properties never meet null.
			_soundStream = AnnotationDictionary[PdfNames.Sound] as PdfCosStream;
			if (_soundStream == null)
			{
				_soundStream = new PdfCosStream();
                AnnotationDictionary[PdfNames.Sound] = _soundStream;
			}
			_soundStream[PdfNames.Type] = PdfNames.Sound;
		}

		#region "Public Properties"
		/// <summary>
		/// Gets or sets the annotation's associated icon name.
		/// Default is Note.
		/// </summary>
		public string IconName
		{
			get
			{
				// GetKeyValueAsString returns the name with its leading slash, so Substring(1) drops it; the
				// default "/" gives an empty string.
				string name = AnnotationDictionary.GetKeyValueAsString("/Name", "/").Substring(1);
				return AssemblySerializer.UnescapeName(name);
			}
			set
			{
				// Null and empty names both raise ArgumentNullException; a name equal to the
				// current one writes nothing.
				if (value == null || value == "")
				{
					throw new ArgumentNullException("Name");
				}
				else if (value != this.IconName)
				{
					// Only Speaker and Microphone are stored unescaped and trigger an appearance
					// rebuild; any other name is escaped with EscapeName and the existing
					// appearance is kept.
					if (PdfSoundAnnotationName.IsDefault(value) == true)
					{
						AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + value);
						CreateAppearanceStream();
					}
					else
					{
						AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + AssemblySerializer.EscapeName(value));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the annotation's interior.
		/// </summary>
		public PdfColor InteriorColor
		{
			get
			{
				PdfColor value = null;
				// Only 1, 3 or 4 components map to a color (gray, RGB, CMYK); a missing /C or any
				// other count yields null.
				PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (colorArray != null)
				{
					double[] colorComponents = colorArray.ToDoubleArray();
					switch (colorComponents.Length)
					{
						case 1:
							value = new PdfGrayColor(colorComponents[0]);
							break;
						case 3:
							// RGB components in 0..1 are scaled to bytes with rounding, e.g. 0.5
							// gives 0.5*255+0.5 = 128.
							value = new PdfRgbColor((byte)(colorComponents[0] * 255 + .5), (byte)(colorComponents[1] * 255 + .5), (byte)(colorComponents[2] * 255 + .5));
							break;
						case 4:
							value = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
							break;
					}
				}

				return value;
			}
			set
			{
				if (value != null)
				{
					// Only the three color spaces that the getter can read back are accepted.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
						value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
						value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
					}
					double[] colorComponents = value.ComponentArray;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(colorComponents);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				// The rebuild runs after every assignment, including null, which stores null under
				// /C.
				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the color of the annotation's outline.
		/// </summary>
		public PdfColor OutlineColor
		{
			get
			{
				// Starting from black means a missing entry or an unsupported component count
				// still returns a color rather than null.
				PdfColor value = new PdfRgbColor(0, 0, 0);
				PdfCosArray outlineColorArray = AnnotationDictionary["/XFPDF:OC"] as PdfCosArray;
				if (outlineColorArray != null)
				{
					double[] colorComponents = outlineColorArray.ToDoubleArray();
					switch (colorComponents.Length)
					{
						case 1:
							value = new PdfGrayColor(colorComponents[0]);
							break;
						case 3:
							value = new PdfRgbColor((byte)(colorComponents[0] * 255 + .5), (byte)(colorComponents[1] * 255 + .5), (byte)(colorComponents[2] * 255 + .5));
							break;
						case 4:
							value = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
							break;
					}
				}

				return value;
			}
			set
			{
				// Unlike InteriorColor, null is rejected here because the getter always supplies a
				// color.
				if (value == null)
				{
					throw new ArgumentNullException("OutlineColor");
				}
				else if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
							value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
							value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
				{
					throw new ArgumentOutOfRangeException("OutlineColor", "OutlineColor must be Gray, RGB or CMYK.");
				}
				else
				{
					double[] colorComponents = value.ComponentArray;
					AnnotationDictionary["/XFPDF:OC"] = new PdfCosArray(colorComponents);
				}

				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the page's normal appearance.
		/// </summary>
		public override PdfAnnotationAppearance NormalAppearance
		{
			get
			{
				return appearance;
			}
			set
			{
				// Assigning the same object again does nothing, so the rectangle is not
				// recomputed.
				if (appearance != value)
				{
					appearance = value;
					if (appearance != null)
					{
						// A new /AP dictionary holding only /N replaces any existing one, so other
						// appearance states are dropped and the appearance is no longer marked
						// standard.
						PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
						appearanceDictionary[PdfNames.N] = appearance.ContentStreamContainer;
						AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
						isStandardAppearance = false;

						// The visual rectangle takes the appearance's width and height; /Rect is
						// written back only when the annotation belongs to a page, because the
						// conversion needs that page.
						PdfVisualRectangle visualRectangle = this.VisualRectangle;
						if (visualRectangle != null)
						{
							visualRectangle.Width = appearance.Width;
							visualRectangle.Height = appearance.Height;
							if (page != null)
							{
								PdfStandardRectangle rect = AssemblyOptions.VisualToPageRectangle(visualRectangle, page);
								AnnotationDictionary[PdfNames.Rect] = rect.CosArray;
							}
						}
					}
					else
					{
						AnnotationDictionary[PdfNames.AP] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the sampling rate, in samples per second.
		/// </summary>
		public double SamplingRate
		{
			get
			{
                // A missing /R reads as 0; the setter also accepts 0 but rejects negatives.
                return _soundStream.GetKeyValueAsNumber("/R", 0);
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("SamplingRate", "SamplingRate cannot be less than zero.");
				}
                _soundStream[PdfNames.R] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the number of sound channels.
		/// </summary>
		public int SoundChannels
		{
			get
			{
                // This reads the sound stream's /C, not the annotation's color /C; a missing entry
                // reads as 0 even though the setter never stores less than 1.
                return _soundStream.GetKeyValueAsInt("/C", 0);
			}
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("SoundChannels", "SoundChannels cannot be less than 1.");
				}
                _soundStream[PdfNames.C] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the number of bits per sample value per channel.
		/// </summary>
		public int BitsPerSample
		{
			get
			{
                return _soundStream.GetKeyValueAsInt("/B", 0);
			}
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("BitsPerSample", "BitsPerSample cannot be less than 1.");
				}
                _soundStream[PdfNames.B] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the encoding format for the sound data.
		/// </summary>
		public PdfSoundAnnotationDataEncoding SoundEncoding
		{
			get
			{
				// A missing or unrecognised /E falls back to Raw; the match is case-sensitive,
				// including the lowercase "mu" in /muLaw.
				PdfSoundAnnotationDataEncoding value = PdfSoundAnnotationDataEncoding.Raw;
				string encodingName = _soundStream.GetKeyValueAsString("/E", "");
				switch (encodingName)
				{
					case "/Raw":
						value = PdfSoundAnnotationDataEncoding.Raw;
						break;
					case "/Signed":
						value = PdfSoundAnnotationDataEncoding.Signed;
						break;
					case "/muLaw":
						value = PdfSoundAnnotationDataEncoding.MuLaw;
						break;
					case "/ALaw":
						value = PdfSoundAnnotationDataEncoding.ALaw;
						break;
				}
				return value;
			}
			set
			{
				// Raw and any value not listed below are written as /Raw.
				string encodingName = "/Raw";
				switch (value)
				{
					case PdfSoundAnnotationDataEncoding.ALaw:
						encodingName = "/ALaw";
						break;
					case PdfSoundAnnotationDataEncoding.Signed:
						encodingName = "/Signed";
						break;
					case PdfSoundAnnotationDataEncoding.MuLaw:
						encodingName = "/muLaw";
						break;
				}

				_soundStream[PdfNames.E] = new PdfCosName(encodingName);
			}
		}

		/// <summary>
		/// Gets or sets the sound annotations's sound data.
		/// </summary>
		public byte[] SoundPayload
		{
			get
			{
				// DecodedStream yields the bytes with the stream's filters undone, so the Flate
				// compression applied by the setter is reversed here.
				return (_soundStream.DecodedStream as PdfBlockStream).ToArray();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("SoundPayload", "SoundPayload cannot be null.");
				}
				// The payload is Deflate-compressed and /Filter is set to FlateDecode so readers
				// decompress it; the temporary MemoryStream is disposed once compression is done.
				MemoryStream stream = new MemoryStream(value);
				_soundStream.InternalStream = PluginHelper.DeflateData(stream);
				_soundStream[PdfNames.Filter] = PdfNames.FlateDecode;
				stream.Dispose();
				stream = null;
			}
		}
		#endregion
	}
}
