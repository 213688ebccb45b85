using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Specifies viewer preferences for PDF file.
	/// </summary>
	public class PdfViewerPreferences
	{
		/// <summary>
		/// All properties read and write this dictionary directly; no values are cached in this
		/// class.
		/// </summary>
		PdfCosDictionary _cosDictionary;

		/// <summary>
		/// Initializes a new instance of the PdfViewerPreferences class.
		/// </summary>
		public PdfViewerPreferences()
			: this(new PdfCosDictionary())
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfViewerPreferences class from PdfCosDictionary object.
		/// </summary>
		/// <param name="cosDictionary">PdfCosDictionary object containing data.</param>
		internal PdfViewerPreferences(PdfCosDictionary cosDictionary)
		{
			// The dictionary is kept by reference, not copied, so every setter writes straight
			// into the document's own dictionary.
			_cosDictionary = cosDictionary;
		}

		/// <summary>
		/// Gets the internal PDF dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary { get { return _cosDictionary; } }

		/// <summary>
		/// Gets or sets a value that indicating whether to hide the viewer application’s tool bars when the document is active.
		/// </summary>
		public bool HideToolbar
		{
			get
			{
				return _cosDictionary.GetKeyValueAsBool(PdfNames.HideToolbar, false);
			}

			set
			{
				// The setter always writes an entry, even for false, so assigning the default
				// still adds the key to the dictionary.
				_cosDictionary[PdfNames.HideToolbar] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicating whether to hide the viewer application’s menu bar when the document is active.
		/// </summary>
		public bool HideMenubar
		{
			get
			{
				return _cosDictionary.GetKeyValueAsBool(PdfNames.HideMenubar, false);
			}

			set
			{
				_cosDictionary[PdfNames.HideMenubar] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates that to hide user interface elements in the document’s window (such as scroll bars and navigation controls), leaving only the document’s contents displayed.
		/// </summary>
		public bool HideWindowUI
		{
			get
			{
				return _cosDictionary.GetKeyValueAsBool(PdfNames.HideWindowUI, false);
			}

			set
			{
				_cosDictionary[PdfNames.HideWindowUI] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether to resize the document’s window to fit the size of the first displayed page.
		/// </summary>
		public bool FitWindow
		{
			get
			{
				return _cosDictionary.GetKeyValueAsBool(PdfNames.FitWindow, false);
			}

			set
			{
				_cosDictionary[PdfNames.FitWindow] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether to position the document’s window in the center of the screen.
		/// </summary>
		public bool CenterWindow
		{
			get
			{
				return _cosDictionary.GetKeyValueAsBool(PdfNames.CenterWindow, false);
			}

			set
			{
				_cosDictionary[PdfNames.CenterWindow] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether window’s title bar should display the document title taken from the Title entry of the document information dictionary. If false, the title bar should instead display the name of the PDF file containing the document.
		/// </summary>
		public bool DisplayDocumentTitle
		{
			get
			{
				return _cosDictionary.GetKeyValueAsBool(PdfNames.DisplayDocTitle, false);
			}

			set
			{
				_cosDictionary[PdfNames.DisplayDocTitle] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates how to display the document on exiting full-screen mode. 
		/// </summary>
		public PdfDisplayMode NonFullScreenPageMode
		{
			get
			{
				PdfDisplayMode mode = PdfDisplayMode.UseNone;

				string modeString = _cosDictionary.GetKeyValueAsString(PdfNames.NonFullScreenPageMode, "/UseNone");


				// Any name not listed here, including a non-name value, falls back to UseNone, so
				// reading never throws on an unexpected entry.
				if (modeString == "/UseNone")
				{
					mode = PdfDisplayMode.UseNone;
				}
				else if (modeString == "/UseOutlines")
				{
					mode = PdfDisplayMode.UseOutlines;
				}
				else if (modeString == "/UseThumbs")
				{
					mode = PdfDisplayMode.UseThumbs;
				}
				else if (modeString == "/FullScreen")
				{
					mode = PdfDisplayMode.FullScreen;
				}
				else if (modeString == "/UseOC")
				{
					mode = PdfDisplayMode.UseOC;
				}
				else if (modeString == "/UseAttachments")
				{
					mode = PdfDisplayMode.UseAttachments;
				}

				return mode;
			}

			set
			{
				// Only writes when the value differs from what the getter reads, so assigning
				// UseNone to a dictionary without the key leaves it absent. The written name is
				// "/" plus the enum member name, so member names must match the PDF names the
				// getter compares against.
				if (NonFullScreenPageMode != value)
				{
					_cosDictionary[PdfNames.NonFullScreenPageMode] = new PdfCosName("/" + value.ToString());
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the page scaling option to be selected when a print dialog is displayed for this PDF document.
		/// </summary>
		public PdfPrintScaling PrintScaling
		{
			get
			{
				PdfPrintScaling printScaling = PdfPrintScaling.AppDefault;

				string printScalingString = _cosDictionary.GetKeyValueAsString(PdfNames.PrintScaling, "/AppDefault");

				// Unrecognized names read as AppDefault, the same as a missing key.
				if (printScalingString == "/AppDefault")
				{
					printScaling = PdfPrintScaling.AppDefault;
				}
				else if (printScalingString == "/None")
				{
					printScaling = PdfPrintScaling.None;
				}

				return printScaling;
			}

			set
			{
				// As with the page mode, the written name is "/" plus the enum member name, and
				// nothing is written when the decoded value already matches.
				if (PrintScaling != value)
				{
					_cosDictionary[PdfNames.PrintScaling] = new PdfCosName("/" + value.ToString());
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the paper handling option to be used when printing the file from the print dialog.
		/// </summary>
		public PdfDuplexPrinting DuplexPrinting
		{
			get
			{
				PdfDuplexPrinting printingMode = PdfDuplexPrinting.None;

				string printingModeString = _cosDictionary.GetKeyValueAsString(PdfNames.Duplex, "/None");

				if (printingModeString == "/None")
				{
					printingMode = PdfDuplexPrinting.None;
				}
				else if (printingModeString == "/Simplex")
				{
					printingMode = PdfDuplexPrinting.Simplex;
				}
				else if (printingModeString == "/DuplexFlipLongEdge")
				{
					printingMode = PdfDuplexPrinting.DuplexFlipLongEdge;
				}
				else if (printingModeString == "/DuplexFlipShortEdge")
				{
					printingMode = PdfDuplexPrinting.DuplexFlipShortEdge;
				}

				return printingMode;
			}

			set
			{
				// Compares against the decoded getter value, so a dictionary holding an
				// unrecognized name reads as None and setting None then writes nothing.
				if (DuplexPrinting != value)
				{
					// None is stored by removing the key rather than writing "/None"; the getter
					// reads an absent key as None, so the round trip holds.
					if (value == PdfDuplexPrinting.None)
					{
						_cosDictionary[PdfNames.Duplex] = null;
					}
					else
					{
						_cosDictionary[PdfNames.Duplex] = new PdfCosName("/" + value.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether to pick the printer paper source (or input tray) based on the PDF page size.
		/// </summary>
		public bool PickTrayByPdfSize
		{
			get
			{
				return _cosDictionary.GetKeyValueAsBool(PdfNames.PickTrayByPDFSize, false);
			}

			set
			{
				_cosDictionary[PdfNames.PickTrayByPDFSize] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the page numbers used to initialize the print dialog box when the file is printed.
		/// </summary>
		public int[] PrintPageRange
		{
			get
			{
				int[] pageRange = null;

				// Returns null when the key is absent or holds something other than an array.
				var pageRangeBase = _cosDictionary[PdfNames.PrintPageRange] as PdfCosArray;
				if (pageRangeBase != null)
				{
					pageRange = pageRangeBase.ToIntArray();
				}

				return pageRange;
			}

			set
			{
				// Null clears the entry; the getter then returns null as well.
				if (value == null)
				{
					_cosDictionary[PdfNames.PrintPageRange] = null;
					return;
				}

				// Entries are first/last page pairs, so an odd count cannot form complete ranges.
				// For example, {1, 3, 7, 9} gives two ranges and {1, 3, 7} is rejected.
				if (value.Length % 2 == 1)
				{
					throw new ArgumentException("PrintPageRange array must have an even number of elements.");
				}

				_cosDictionary[PdfNames.PrintPageRange] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the number of copies to be printed when the print dialog is opened for this file.
		/// </summary>
		public int NumberOfCopies
		{
			get
			{
				// Reads as 1 when the entry is absent. The setter stores any int as given,
				// including zero or negative counts.
				return _cosDictionary.GetKeyValueAsInt("/NumCopies", 1);
			}

			set
			{
				_cosDictionary[PdfNames.NumCopies] = new PdfCosNumber(value);
			}
		}
	}
}
