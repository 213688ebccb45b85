/*
 * Decodes a JPEG byte stream into 8-bit samples per component, reading markers, segments and
 * entropy-coded data straight from the stream one byte at a time. OrderDatabase must run first. It
 * parses headers up to the first scan, then takes one of two paths. Progressive or non-interleaved
 * images are decoded scan by scan into whole-image planes and turned into pixels in one pass.
 * Interleaved sequential images get one-MCU-row buffers that QuotePackage refills on demand.
 * AddSolution, OpenBuilder and AllocateGroup then pull pixels in row-major order through one
 * shared cursor, so each call advances the others.
 */
using System;
using System.IO;
namespace Mivoza.Pdf.NetStandard
{
    internal class WindowResolver
	{
		/// <summary>
		/// True when the frame header came from the 194 handler; selects progressive block decoding
		/// and the whole-image path.
		/// </summary>
		private bool currentUrl;

		/// <summary>
		/// True when the current scan lists every frame component; false sends even sequential data
		/// to the whole-image path.
		/// </summary>
		private bool dataMap;

		/// <summary>
		/// MCU width in pixels: the largest horizontal sampling factor times 8.
		/// </summary>
		private int addressPosition;

		/// <summary>
		/// MCU height in pixels, derived like addressPosition; it is also the number of rows held
		/// in each firstSession row buffer.
		/// </summary>
		private int windowDisposed;

		/// <summary>
		/// Image width rounded up to a multiple of the MCU width; used as the row stride of the
		/// nextGenerator planes.
		/// </summary>
		private int namesInstance;

		private int lastCaption;

		/// <summary>
		/// Per-component frame data: identifier, sampling factors, quantization table index and DC
		/// predictor.
		/// </summary>
		private MethodScope[] firstTimer = new MethodScope[4];

		/// <summary>
		/// Whether the color transform is applied; -1 means undecided until OrderDatabase or an
		/// Adobe segment sets it.
		/// </summary>
		private int currentColor;

		private bool previousMessage;

		private bool optionsList;

		/// <summary>
		/// Parameters of the scan currently being decoded, filled by ExtractEditor.
		/// </summary>
		private MenuStream reasonCollection = new MenuStream();

		/// <summary>
		/// Restart interval in MCUs; 0 means restart markers are not expected.
		/// </summary>
		private int pathID;

		/// <summary>
		/// Four quantization tables of 64 entries, stored at block positions rather than in coded
		/// order.
		/// </summary>
		private short[][] syncObjectID = new short[4][];

		/// <summary>
		/// DC Huffman tables, selected by each scan component's high table nibble.
		/// </summary>
		private PageStack[] addressToken = new PageStack[4];

		/// <summary>
		/// AC Huffman tables, selected by each scan component's low table nibble.
		/// </summary>
		private PageStack[] timer = new PageStack[4];

		private int childContainer;

		/// <summary>
		/// Per component, 32 row buffers holding one decoded MCU row; 32 covers the tallest MCU of
		/// 4 sampling units of 8 rows.
		/// </summary>
		private int[][][] firstSession = new int[4][][];

		/// <summary>
		/// Per component, a whole-image plane of padded width by padded height; it holds
		/// coefficients during scans and pixels after RebuildSelection.
		/// </summary>
		private int[][] nextGenerator = new int[4][];

		/// <summary>
		/// Image width from the frame header.
		/// </summary>
		private int childPath;

		/// <summary>
		/// Image height from the frame header, or the value given to OrderDatabase.
		/// </summary>
		private int parentValues;

		private int nextUserData;

		private int currentAddress;

		/// <summary>
		/// nextUserData, currentAddress and previousValues count the quantization, DC and AC table
		/// slots defined so far.
		/// </summary>
		private int previousValues;

		/// <summary>
		/// Number of components in the frame, 1 to 4.
		/// </summary>
		private int currentKeywords;

		/// <summary>
		/// Read cursor: optionsHandle is the component, syncObjectCount the column, dataSet the
		/// image row and rootGenerator the row inside the MCU row buffer.
		/// </summary>
		private int optionsHandle;

		private int syncObjectCount;

		private int dataSet;

		private int rootGenerator;

		/// <summary>
		/// MCUs left before the next restart marker is due.
		/// </summary>
		private int rootWindow;

		/// <summary>
		/// The restart marker expected next; it cycles through 208 to 215.
		/// </summary>
		private int userDataCollection;

		/// <summary>
		/// Remaining count of blocks in a progressive end-of-band run.
		/// </summary>
		private int versionInitialized;

		/// <summary>
		/// filterEnabled holds the current entropy byte and versionLength how many of its bits are
		/// still unread.
		/// </summary>
		private int filterEnabled;

		private int versionLength;

		/// <summary>
		/// Clamp table: the value at 256 + v is v limited to 0..255.
		/// </summary>
		private int[] managerToken = new int[768];

		private Stream cancelCollection;

		/// <summary>
		/// Value of a directory entry read from the 225 segment; 1 when absent.
		/// </summary>
		private int previousCaption;

		/// <summary>
		/// Set from OrderDatabase's first argument; makes AllocateGroup treat each pixel as four
		/// samples for CMYK conversion.
		/// </summary>
		private bool generatorCount;

		/// <summary>
		/// Fixed-point multipliers for the inverse transform and color steps. Those routines write
		/// most of them as literals, so editing a constant here changes only the places that name
		/// it, such as cancelDisposed.
		/// </summary>
		private const int optionsCache = 4017;

		private const int rootUserData = 799;

		private const int currentFilter = 3406;

		private const int manager = 2276;

		private const int nameToken = 1567;

		private const int dataDisposed = 3784;

		private const int fontSet = 5793;

		private const int outputToken = 2896;

		private const int propStoreHeader = 91881;

		private const int filterMap = -22553;

		private const int handlerEnabled = -46802;

		private const int cancelDisposed = 116130;

		private const int currentVersion = 256;

		/// <summary>
		/// Maps the n-th coefficient in coded order to its index in the row-major 8x8 block. It is
		/// used when reading quantization tables and when placing decoded coefficients.
		/// </summary>
		private static int[] dataHandle = new int[64]
		{
			0,
			1,
			8,
			16,
			9,
			2,
			3,
			10,
			17,
			24,
			32,
			25,
			18,
			11,
			4,
			5,
			12,
			19,
			26,
			33,
			40,
			48,
			41,
			34,
			27,
			20,
			13,
			6,
			7,
			14,
			21,
			28,
			35,
			42,
			49,
			56,
			57,
			50,
			43,
			36,
			29,
			22,
			15,
			23,
			30,
			37,
			44,
			51,
			58,
			59,
			52,
			45,
			38,
			31,
			39,
			46,
			53,
			60,
			61,
			54,
			47,
			55,
			62,
			63
		};

		internal int UnregisterDomain => childPath;

		internal int AddAssembly => parentValues;

		internal int HideTemplate => currentKeywords;

		internal int CopyMenu => previousCaption;

		internal bool ClearTextFile => optionsList;

		/// <summary>
		/// Only stores the stream and clears state; no bytes are read until OrderDatabase.
		/// </summary>
		internal WindowResolver(Stream stream)
		{
			cancelCollection = stream;
			currentColor = -1;
			currentUrl = (dataMap = false);
			childPath = (parentValues = 0);
			previousCaption = 1;
			addressPosition = (windowDisposed = 0);
			currentKeywords = 0;
			optionsHandle = 0;
			syncObjectCount = (dataSet = (rootGenerator = 0));
			// Row buffers are created here as empty slots; OrderDatabase allocates them once sizes
			// are known.
			firstSession[0] = new int[32][];
			firstSession[1] = new int[32][];
			firstSession[2] = new int[32][];
			firstSession[3] = new int[32][];
			syncObjectID[0] = new short[64];
			syncObjectID[1] = new short[64];
			syncObjectID[2] = new short[64];
			syncObjectID[3] = new short[64];
			addressToken[0] = new PageStack();
			addressToken[1] = new PageStack();
			addressToken[2] = new PageStack();
			addressToken[3] = new PageStack();
			timer[0] = new PageStack();
			timer[1] = new PageStack();
			timer[2] = new PageStack();
			timer[3] = new PageStack();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 32; j++)
				{
					firstSession[i][j] = null;
				}
				nextGenerator[i] = null;
			}
			if (childContainer != 0)
			{
				return;
			}
			// Fills the clamp table: the first 256 entries are 0, the middle 256 are the identity
			// and the last 256 are 255. For example, v = -40 reads index 216, which is 0, and v =
			// 300 reads index 556, which is 255.
			for (int k = -256; k < 0; k++)
			{
				managerToken[256 + k] = 0;
			}
			for (int l = 0; l < 256; l++)
			{
				managerToken[256 + l] = l;
			}
			for (int m = 256; m < 512; m++)
			{
				managerToken[256 + m] = 255;
			}
			childContainer = 1;
		}

		/// <summary>
		/// Resets decode state, parses headers up to the first scan and prepares pixel output; it
		/// must precede every read. The second argument, when not negative, replaces the frame
		/// height.
		/// </summary>
		internal void OrderDatabase(bool readOnly, int actualBackgroundDecodeDataUnits)
		{
			generatorCount = readOnly;
			currentUrl = (dataMap = false);
			childPath = (parentValues = 0);
			currentKeywords = 0;
			nextUserData = 0;
			currentAddress = 0;
			previousValues = 0;
			previousMessage = false;
			optionsList = false;
			pathID = 0;
			// With no scan header, setting dataSet to the height makes every reader report end of
			// data at once.
			if (!ChangeToolbox())
			{
				dataSet = parentValues;
				return;
			}
			if (actualBackgroundDecodeDataUnits >= 0)
			{
				parentValues = actualBackgroundDecodeDataUnits;
			}
			// A single component is forced to 1x1 sampling, so its blocks map to pixels one to one
			// whatever the header said.
			if (currentKeywords == 1)
			{
				firstTimer[0].dataMap = (firstTimer[0].addressPosition = 1);
			}
			addressPosition = firstTimer[0].dataMap;
			windowDisposed = firstTimer[0].addressPosition;
			for (int i = 1; i < currentKeywords; i++)
			{
				if (firstTimer[i].dataMap > addressPosition)
				{
					addressPosition = firstTimer[i].dataMap;
				}
				if (firstTimer[i].addressPosition > windowDisposed)
				{
					windowDisposed = firstTimer[i].addressPosition;
				}
			}
			// Example: a largest sampling of 2x1 gives an MCU of 16 by 8 pixels.
			addressPosition *= 8;
			windowDisposed *= 8;
			// Unless an Adobe segment chose it, three-component images are transformed, except
			// when no JFIF segment was seen and the component identifiers match one fixed triple.
			// One- and four-component images are not transformed.
			if (currentColor == -1)
			{
				if (currentKeywords == 3)
				{
					if (previousMessage)
					{
						currentColor = 1;
					}
					else if (firstTimer[0].currentUrl == 82 && firstTimer[1].currentUrl == 71 && firstTimer[2].currentUrl == 66)
					{
						currentColor = 0;
					}
					else
					{
						currentColor = 1;
					}
				}
				else
				{
					currentColor = 0;
				}
			}
			if (currentUrl || !dataMap)
			{
				// Rounds up to whole MCUs: a width of 100 with a 16-pixel MCU gives (100 + 15) /
				// 16 * 16 = 112.
				namesInstance = (childPath + addressPosition - 1) / addressPosition * addressPosition;
				lastCaption = (parentValues + windowDisposed - 1) / windowDisposed * windowDisposed;
				// Refuses planes whose size would overflow an int index; readers then see no data.
				if ((long)namesInstance * lastCaption > int.MaxValue)
				{
					dataSet = parentValues;
					return;
				}
				for (int j = 0; j < currentKeywords; j++)
				{
					nextGenerator[j] = new int[namesInstance * lastCaption];
				}
				// Decodes each scan into the planes. ChangeToolbox both ends the loop and parses
				// the next scan header, so the order of these calls matters.
				do
				{
					userDataCollection = 208;
					ChangeBookmark();
					RegisterBuilder();
				}
				while (ChangeToolbox());
				// Turns the accumulated coefficients into pixels only after the last scan, since
				// progressive scans refine the same coefficients.
				RebuildSelection();
				optionsHandle = (syncObjectCount = (dataSet = 0));
			}
			else
			{
				// Interleaved sequential path: only one MCU row per component is buffered, sized
				// by the padded width.
				namesInstance = (childPath + addressPosition - 1) / addressPosition * addressPosition;
				for (int k = 0; k < currentKeywords; k++)
				{
					for (int l = 0; l < windowDisposed; l++)
					{
						firstSession[k][l] = new int[namesInstance];
					}
				}
				optionsHandle = (syncObjectCount = (dataSet = 0));
				// Marks the row buffer as used up so the first read decodes the first MCU row.
				rootGenerator = windowDisposed;
				userDataCollection = 208;
				ChangeBookmark();
			}
		}

		/// <summary>
		/// Drains every remaining pixel. When writeToStream is set, the stream must be a
		/// PdfArgbStream and each pixel becomes a packed int. Otherwise raw samples are written row
		/// by row.
		/// </summary>
		internal void AllocateGroup(Stream stream, bool writeToStream)
		{
			_ = new byte[4];
			// Bytes per pixel. With three components and the CMYK flag it is 4, and the fourth
			// byte stays 0 because OpenBuilder fills only three.
			int num = ((currentKeywords == 3 && generatorCount) ? 4 : currentKeywords);
			if (writeToStream)
			{
				byte[] array = new byte[num];
				int[] buffer = (stream as Core.PdfArgbStream).Buffer;
				if (generatorCount)
				{
					double c = 0.0;
					double m = 0.0;
					double y = 0.0;
					double[] value = new double[4];
					byte b = 0;
					byte b2 = 0;
					byte b3 = 0;
					// Each pixel's four bytes are scaled to 0..1, converted by PdfColorUtility and
					// rounded back with +0.5. For example, 0.5 becomes 128.
					for (int j = 0; j < childPath * parentValues; j++)
					{
						OpenBuilder(array, 0);
						value[0] = (double)(int)array[0] / 255.0;
						value[1] = (double)(int)array[1] / 255.0;
						value[2] = (double)(int)array[2] / 255.0;
						value[3] = (double)(int)array[3] / 255.0;
						Graphics.PdfColorUtility.ConvertCmykToRgb(value, 0, ref c, ref m, ref y);
						b = (byte)(c * 255.0 + 0.5);
						b2 = (byte)(m * 255.0 + 0.5);
						b3 = (byte)(y * 255.0 + 0.5);
						// Packs alpha 255 in the top byte, then the three converted channels from
						// high to low.
						buffer[j] = ((255 << 24) | (b << 16) | (b2 << 8) | b3);
					}
				}
				else
				{
					for (int k = 0; k < childPath * parentValues; k++)
					{
						OpenBuilder(array, 0);
						// Without conversion, the first three samples go straight into the packed
						// pixel.
						buffer[k] = (255 << 24) | (array[0] << 16) | (array[1] << 8) | array[2];
					}
				}
				return;
			}
			// One row buffer is reused: filled pixel by pixel with num bytes each, then written
			// before the next row.
			byte[] array2 = new byte[num * childPath];
			for (int l = 0; l < parentValues; l++)
			{
				int num2 = 0;
				for (int m2 = 0; m2 < childPath; m2++)
				{
					OpenBuilder(array2, num2);
					num2 += num;
				}
				stream.Write(array2, 0, array2.Length);
			}
		}

		/// <summary>
		/// Drops all row buffers and planes; OrderDatabase allocates fresh ones.
		/// </summary>
		internal void ResolveToolbar()
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 32; j++)
				{
					firstSession[i][j] = null;
				}
				nextGenerator[i] = null;
			}
		}

		/// <summary>
		/// Returns the next sample, with the component changing fastest, then the column, then the
		/// row; returns -1 once every row is read.
		/// </summary>
		internal int AddSolution()
		{
			if (dataSet >= parentValues)
			{
				return -1;
			}
			int result;
			if (currentUrl || !dataMap)
			{
				// Padding columns beyond the image width are skipped, because the column wraps at
				// childPath while the stride is namesInstance.
				result = nextGenerator[optionsHandle][dataSet * namesInstance + syncObjectCount];
				if (++optionsHandle == currentKeywords)
				{
					optionsHandle = 0;
					if (++syncObjectCount == childPath)
					{
						syncObjectCount = 0;
						dataSet++;
					}
				}
			}
			else
			{
				// The buffered MCU row is used up, so the next one is decoded; a decode failure
				// ends the image.
				if (rootGenerator >= windowDisposed)
				{
					if (!QuotePackage())
					{
						dataSet = parentValues;
						return -1;
					}
					optionsHandle = (syncObjectCount = (rootGenerator = 0));
				}
				result = firstSession[optionsHandle][rootGenerator][syncObjectCount];
				if (++optionsHandle == currentKeywords)
				{
					optionsHandle = 0;
					if (++syncObjectCount == childPath)
					{
						syncObjectCount = 0;
						dataSet++;
						rootGenerator++;
						if (dataSet == parentValues)
						{
							// After the last row, the next marker is read and checked against 217;
							// the result is not used.
							SaveTreeNode();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies every component of the next pixel into buffer at offset and advances one pixel;
		/// does nothing past the end.
		/// </summary>
		internal void OpenBuilder(byte[] buffer, int offset)
		{
			if (dataSet >= parentValues)
			{
				return;
			}
			if (currentUrl || !dataMap)
			{
				for (int i = 0; i < currentKeywords; i++)
				{
					buffer[i + offset] = (byte)nextGenerator[i][dataSet * namesInstance + syncObjectCount];
				}
				// Resets the component cursor so a later AddSolution starts at component 0 of the
				// following pixel.
				optionsHandle = 0;
				if (++syncObjectCount == childPath)
				{
					syncObjectCount = 0;
					dataSet++;
				}
				return;
			}
			if (rootGenerator >= windowDisposed)
			{
				if (!QuotePackage())
				{
					dataSet = parentValues;
					return;
				}
				optionsHandle = (syncObjectCount = (rootGenerator = 0));
			}
			for (int j = 0; j < currentKeywords; j++)
			{
				buffer[j + offset] = (byte)firstSession[j][rootGenerator][syncObjectCount];
			}
			optionsHandle = 0;
			if (++syncObjectCount == childPath)
			{
				syncObjectCount = 0;
				dataSet++;
				rootGenerator++;
				if (dataSet == parentValues)
				{
					SaveTreeNode();
				}
			}
		}

		/// <summary>
		/// Returns the sample at the cursor without advancing it, though it may decode the next MCU
		/// row.
		/// </summary>
		private int UncheckConfig()
		{
			if (dataSet >= parentValues)
			{
				return -1;
			}
			if (currentUrl || !dataMap)
			{
				return nextGenerator[optionsHandle][dataSet * namesInstance + syncObjectCount];
			}
			if (rootGenerator >= windowDisposed)
			{
				if (!QuotePackage())
				{
					dataSet = parentValues;
					return -1;
				}
				optionsHandle = (syncObjectCount = (rootGenerator = 0));
			}
			return firstSession[optionsHandle][rootGenerator][syncObjectCount];
		}

		/// <summary>
		/// Runs at each scan start and after each restart marker. It empties the bit buffer so the
		/// next bit starts a fresh byte, reloads the restart countdown and zeroes the DC predictors
		/// and the end-of-band run.
		/// </summary>
		private void ChangeBookmark()
		{
			versionLength = 0;
			rootWindow = pathID;
			for (int i = 0; i < currentKeywords; i++)
			{
				firstTimer[i].namesInstance = 0;
			}
			versionInitialized = 0;
		}

		/// <summary>
		/// Decodes one MCU row for every component into firstSession, upsampling each block and
		/// applying the color transform. It returns false on an entropy error or an unexpected
		/// restart marker.
		/// </summary>
		private bool QuotePackage()
		{
			int[] array = new int[64];
			int[] array2 = new int[64];
			int num = 0;
			while (num < childPath)
			{
				// When the countdown reaches zero, the next marker must be the expected restart
				// marker; otherwise decoding stops.
				if (pathID > 0 && rootWindow == 0)
				{
					if (CloneReference() != userDataCollection)
					{
						return false;
					}
					if (++userDataCollection == 216)
					{
						userDataCollection = 208;
					}
					ChangeBookmark();
				}
				for (int i = 0; i < currentKeywords; i++)
				{
					int dataMap = firstTimer[i].dataMap;
					int addressPosition = firstTimer[i].addressPosition;
					// num2 by num3 is the pixel area one block covers after upsampling. With an
					// MCU 16 wide and a component with horizontal factor 1, num2 = 16 and num4 =
					// 2, so each sample is repeated twice across.
					int num2 = this.addressPosition / dataMap;
					int num3 = windowDisposed / addressPosition;
					int num4 = num2 / 8;
					int num5 = num3 / 8;
					// These loops visit the component's blocks within one MCU, so horizontal
					// factor times vertical factor blocks are decoded.
					for (int j = 0; j < windowDisposed; j += num3)
					{
						for (int k = 0; k < this.addressPosition; k += num2)
						{
							if (!GenerateLine(addressToken[reasonCollection.addressPosition[i]], timer[reasonCollection.windowDisposed[i]], ref firstTimer[i].namesInstance, array))
							{
								return false;
							}
							// Dequantizes and inverse-transforms the block into array2 as clamped
							// pixel values.
							DeploySelection(syncObjectID[firstTimer[i].windowDisposed], array, array2);
							// Fast path for no upsampling: eight rows of eight samples are copied.
							if (num4 == 1 && num5 == 1)
							{
								int num6 = 0;
								int num7 = 0;
								while (num6 < 8)
								{
									int[] obj = firstSession[i][j + num6];
									obj[num + k] = array2[num7];
									obj[num + k + 1] = array2[num7 + 1];
									obj[num + k + 2] = array2[num7 + 2];
									obj[num + k + 3] = array2[num7 + 3];
									obj[num + k + 4] = array2[num7 + 4];
									obj[num + k + 5] = array2[num7 + 5];
									obj[num + k + 6] = array2[num7 + 6];
									obj[num + k + 7] = array2[num7 + 7];
									num6++;
									num7 += 8;
								}
								continue;
							}
							// Fast path for 2x2 upsampling: each sample fills a 2x2 square across
							// two buffered rows.
							if (num4 == 2 && num5 == 2)
							{
								int num8 = 0;
								int num9 = 0;
								while (num8 < 16)
								{
									int[] array3 = firstSession[i][j + num8];
									int[] array4 = firstSession[i][j + num8 + 1];
									array3[num + k + 1] = (array3[num + k] = (array4[num + k + 1] = (array4[num + k] = array2[num9])));
									array3[num + k + 3] = (array3[num + k + 2] = (array4[num + k + 3] = (array4[num + k + 2] = array2[num9 + 1])));
									array3[num + k + 5] = (array3[num + k + 4] = (array4[num + k + 5] = (array4[num + k + 4] = array2[num9 + 2])));
									array3[num + k + 7] = (array3[num + k + 6] = (array4[num + k + 7] = (array4[num + k + 6] = array2[num9 + 3])));
									array3[num + k + 9] = (array3[num + k + 8] = (array4[num + k + 9] = (array4[num + k + 8] = array2[num9 + 4])));
									array3[num + k + 11] = (array3[num + k + 10] = (array4[num + k + 11] = (array4[num + k + 10] = array2[num9 + 5])));
									array3[num + k + 13] = (array3[num + k + 12] = (array4[num + k + 13] = (array4[num + k + 12] = array2[num9 + 6])));
									array3[num + k + 15] = (array3[num + k + 14] = (array4[num + k + 15] = (array4[num + k + 14] = array2[num9 + 7])));
									num8 += 2;
									num9 += 8;
								}
								continue;
							}
							// General case: each sample is repeated num4 times across and num5
							// times down.
							int num10 = 0;
							int num11 = 0;
							int num12 = 0;
							while (num11 < 8)
							{
								int num13 = 0;
								int num14 = 0;
								while (num13 < 8)
								{
									for (int l = 0; l < num5; l++)
									{
										for (int m = 0; m < num4; m++)
										{
											firstSession[i][j + num12 + l][num + k + num14 + m] = array2[num10];
										}
									}
									num10++;
									num13++;
									num14 += num4;
								}
								num11++;
								num12 += num5;
							}
						}
					}
				}
				// One MCU is finished, so the restart countdown drops by one.
				rootWindow--;
				// Converts only the columns of this MCU, across every buffered row.
				if (currentColor != 0)
				{
					if (currentKeywords == 3)
					{
						for (int n = 0; n < windowDisposed; n++)
						{
							for (int num16 = 0; num16 < this.addressPosition; num16++)
							{
								int num17 = firstSession[0][n][num + num16];
								int num18 = firstSession[1][n][num + num16] - 128;
								int num19 = firstSession[2][n][num + num16] - 128;
								// 16.16 fixed point: the first sample is shifted up, the centered
								// second and third samples are weighted, 32768 rounds the result
								// and the shift brings it back before clamping.
								int num20 = ((num17 << 16) + -22553 * num18 + -46802 * num19 + 32768) >> 16;
								firstSession[1][n][num + num16] = managerToken[256 + num20];
								num20 = ((num17 << 16) + cancelDisposed * num18 + 32768) >> 16;
								firstSession[2][n][num + num16] = managerToken[256 + num20];
								num20 = ((num17 << 16) + 91881 * num19 + 32768) >> 16;
								firstSession[0][n][num + num16] = managerToken[256 + num20];
							}
						}
					}
					else if (currentKeywords == 4)
					{
						for (int num21 = 0; num21 < windowDisposed; num21++)
						{
							for (int num22 = 0; num22 < this.addressPosition; num22++)
							{
								int num23 = firstSession[0][num21][num + num22];
								int num24 = firstSession[1][num21][num + num22] - 128;
								int num25 = firstSession[2][num21][num + num22] - 128;
								int num26 = ((num23 << 16) + -22553 * num24 + -46802 * num25 + 32768) >> 16;
								// Four-component images use the same transform, but each result is
								// stored as 255 minus the clamped value; the fourth component is
								// left as decoded.
								firstSession[1][num21][num + num22] = 255 - managerToken[256 + num26];
								num26 = ((num23 << 16) + cancelDisposed * num24 + 32768) >> 16;
								firstSession[2][num21][num + num22] = 255 - managerToken[256 + num26];
								num26 = ((num23 << 16) + 91881 * num25 + 32768) >> 16;
								firstSession[0][num21][num + num22] = 255 - managerToken[256 + num26];
							}
						}
					}
				}
				num += this.addressPosition;
			}
			return true;
		}

		/// <summary>
		/// Decodes one scan's entropy data into the nextGenerator coefficient planes, MCU by MCU
		/// over the padded image; it returns early on any decode or restart error.
		/// </summary>
		private void RegisterBuilder()
		{
			int[] array = new int[64];
			int num;
			int num2;
			int num3;
			// A scan with one component is not interleaved: its MCU is a single block of that
			// component, so the step is that block's pixel area.
			if (reasonCollection.dataMap == 1)
			{
				num = 0;
				while (num < currentKeywords && !reasonCollection.currentUrl[num])
				{
					num++;
				}
				num2 = addressPosition / firstTimer[num].dataMap;
				num3 = windowDisposed / firstTimer[num].addressPosition;
			}
			else
			{
				num2 = addressPosition;
				num3 = windowDisposed;
			}
			int num4 = 0;
			while (num4 < parentValues)
			{
				int num5 = 0;
				while (num5 < childPath)
				{
					if (pathID > 0 && rootWindow == 0)
					{
						if (CloneReference() != userDataCollection)
						{
							return;
						}
						if (++userDataCollection == 216)
						{
							userDataCollection = 208;
						}
						ChangeBookmark();
					}
					// Only components listed in the current scan are decoded.
					for (num = 0; num < currentKeywords; num++)
					{
						if (!reasonCollection.currentUrl[num])
						{
							continue;
						}
						int dataMap = firstTimer[num].dataMap;
						int addressPosition = firstTimer[num].addressPosition;
						int num6 = this.addressPosition / dataMap;
						int num7 = windowDisposed / addressPosition;
						int num8 = num7 / 8;
						for (int i = 0; i < num3; i += num7)
						{
							for (int j = 0; j < num2; j += num6)
							{
								int[] array2 = nextGenerator[num];
								// Coefficients sit in the top-left of the block's pixel area: 8
								// contiguous entries per row, with rows num8 plane rows apart.
								// RebuildSelection reads the same layout.
								int num9 = (num4 + i) * namesInstance + (num5 + j);
								int num10 = 0;
								int num11 = 0;
								while (num10 < 8)
								{
									array[num11] = array2[num9];
									array[num11 + 1] = array2[num9 + 1];
									array[num11 + 2] = array2[num9 + 2];
									array[num11 + 3] = array2[num9 + 3];
									array[num11 + 4] = array2[num9 + 4];
									array[num11 + 5] = array2[num9 + 5];
									array[num11 + 6] = array2[num9 + 6];
									array[num11 + 7] = array2[num9 + 7];
									num9 += namesInstance * num8;
									num10++;
									num11 += 8;
								}
								// Progressive scans add to the stored coefficients through
								// CleanBookmark; sequential scans overwrite the block through
								// GenerateLine.
								if (currentUrl)
								{
									if (!CleanBookmark(addressToken[reasonCollection.addressPosition[num]], timer[reasonCollection.windowDisposed[num]], ref firstTimer[num].namesInstance, array))
									{
										// On failure the rest of this scan is abandoned;
										// OrderDatabase's loop then searches for the next scan
										// header.
										return;
									}
								}
								else if (!GenerateLine(addressToken[reasonCollection.addressPosition[num]], timer[reasonCollection.windowDisposed[num]], ref firstTimer[num].namesInstance, array))
								{
									return;
								}
								num9 = (num4 + i) * namesInstance + (num5 + j);
								num10 = 0;
								num11 = 0;
								while (num10 < 8)
								{
									array2[num9] = array[num11];
									array2[num9 + 1] = array[num11 + 1];
									array2[num9 + 2] = array[num11 + 2];
									array2[num9 + 3] = array[num11 + 3];
									array2[num9 + 4] = array[num11 + 4];
									array2[num9 + 5] = array[num11 + 5];
									array2[num9 + 6] = array[num11 + 6];
									array2[num9 + 7] = array[num11 + 7];
									num9 += namesInstance * num8;
									num10++;
									num11 += 8;
								}
							}
						}
					}
					rootWindow--;
					num5 += num2;
				}
				num4 += num3;
			}
		}

		/// <summary>
		/// Decodes one sequential block into blockPtr in block order: the DC difference is added to
		/// the component's running predictor, and AC values are placed by run length. It returns
		/// false when a code cannot be read.
		/// </summary>
		private bool GenerateLine(PageStack dcTablePtr, PageStack acTablePtr, ref int predictor, int[] blockPtr)
		{
			int num = AllocateToolbar(dcTablePtr);
			if (num == 9999)
			{
				return false;
			}
			int num2;
			if (num > 0)
			{
				num2 = ConnectCondition(num);
				if (num2 == 9999)
				{
					return false;
				}
			}
			else
			{
				num2 = 0;
			}
			// predictor is passed by reference, so each component's DC value carries over to its
			// next block.
			blockPtr[0] = (predictor += num2);
			int i;
			for (i = 1; i < 64; i++)
			{
				blockPtr[i] = 0;
			}
			i = 1;
			while (i < 64)
			{
				int num3 = 0;
				int num4;
				// Symbol 240 adds 16 zeros; up to three are absorbed here, and a fourth is handled
				// as a run of 15 with size 0.
				while ((num4 = AllocateToolbar(acTablePtr)) == 240 && num3 < 48)
				{
					num3 += 16;
				}
				if (num4 == 9999)
				{
					return false;
				}
				// Symbol 0 ends the block; the remaining coefficients stay zero.
				if (num4 == 0)
				{
					break;
				}
				// The high nibble is the zero run and the low nibble the bit size of the value.
				// Example: symbol 0x32 at position 1 skips 3 zeros and stores a 2-bit value at
				// coded position 4.
				num3 += (num4 >> 4) & 0xF;
				num = num4 & 0xF;
				num2 = ConnectCondition(num);
				if (num2 == 9999)
				{
					return false;
				}
				i += num3;
				if (i < 64)
				{
					int num5 = dataHandle[i++];
					blockPtr[num5] = num2;
				}
			}
			return true;
		}

		/// <summary>
		/// Decodes one block of a progressive scan into blockPtr. It handles DC first and
		/// refinement passes, AC bands and end-of-band runs, and adds values shifted left by the
		/// scan's low nibble.
		/// </summary>
		private bool CleanBookmark(PageStack dcTablePtr, PageStack acTablePtr, ref int predictor, int[] blockPtr)
		{
			// Starts at the scan's first coefficient index; index 0 means this scan carries DC.
			int num = reasonCollection.namesInstance;
			int num2;
			int num3;
			int num4;
			int num5;
			if (num == 0)
			{
				// A high nibble of 0 marks a first DC pass, which adds the decoded difference to
				// the predictor; otherwise one refinement bit is added.
				if (reasonCollection.firstTimer == 0)
				{
					num2 = AllocateToolbar(dcTablePtr);
					if (num2 == 9999)
					{
						return false;
					}
					if (num2 > 0)
					{
						num3 = ConnectCondition(num2);
						if (num3 == 9999)
						{
							return false;
						}
					}
					else
					{
						num3 = 0;
					}
					blockPtr[0] += (predictor += num3) << reasonCollection.reasonCollection;
				}
				else
				{
					num4 = OrderToolbar();
					if (num4 == -1)
					{
						return false;
					}
					blockPtr[0] += num4 << reasonCollection.reasonCollection;
				}
				num++;
			}
			// An end index of 0 means a DC-only scan with nothing more to read.
			if (reasonCollection.lastCaption == 0)
			{
				return true;
			}
			// Inside an end-of-band run, this block gets only correction bits for coefficients
			// that are already nonzero.
			if (versionInitialized > 0)
			{
				while (num <= reasonCollection.lastCaption)
				{
					num5 = dataHandle[num++];
					if (blockPtr[num5] == 0)
					{
						continue;
					}
					num4 = OrderToolbar();
					if (num4 == -1)
					{
						return false;
					}
					if (num4 != 0)
					{
						blockPtr[num5] += 1 << reasonCollection.reasonCollection;
					}
				}
				versionInitialized--;
				return true;
			}
			while (num <= reasonCollection.lastCaption)
			{
				int num6 = AllocateToolbar(acTablePtr);
				if (num6 == 9999)
				{
					return false;
				}
				int num7;
				// Symbol 240 passes 16 zero-valued positions, refining any nonzero ones along the
				// way.
				if (num6 == 240)
				{
					num7 = 0;
					while (num7 < 16)
					{
						num5 = dataHandle[num++ % dataHandle.Length];
						if (blockPtr[num5] == 0)
						{
							num7++;
							continue;
						}
						num4 = OrderToolbar();
						if (num4 == -1)
						{
							return false;
						}
						if (num4 != 0)
						{
							blockPtr[num5] += 1 << reasonCollection.reasonCollection;
						}
					}
					continue;
				}
				// A zero low nibble starts an end-of-band run of 2^r plus r extra bits, counting
				// this block. Example: r = 2 with bits 01 gives 4 + 1 = 5 blocks.
				if ((num6 & 0xF) == 0)
				{
					int num8 = num6 >> 4;
					versionInitialized = 0;
					for (num7 = 0; num7 < num8; num7++)
					{
						num4 = OrderToolbar();
						if (num4 == -1)
						{
							return false;
						}
						versionInitialized = (versionInitialized << 1) | num4;
					}
					versionInitialized += 1 << num8;
					while (num <= reasonCollection.lastCaption)
					{
						num5 = dataHandle[num++];
						if (blockPtr[num5] == 0)
						{
							continue;
						}
						num4 = OrderToolbar();
						if (num4 == -1)
						{
							return false;
						}
						if (num4 != 0)
						{
							blockPtr[num5] += 1 << reasonCollection.reasonCollection;
						}
					}
					versionInitialized--;
					return true;
				}
				int num9 = (num6 >> 4) & 0xF;
				num2 = num6 & 0xF;
				num3 = ConnectCondition(num2);
				if (num3 == 9999)
				{
					return false;
				}
				num7 = 0;
				// Skips run zero positions, refining nonzero coefficients it passes, and stops on
				// the next zero position. Example: a run of 2 lands on the third zero.
				do
				{
					// The modulo keeps the lookup within the 64-entry table if a run goes past the
					// last coefficient.
					num5 = dataHandle[num++ % dataHandle.Length];
					while (blockPtr[num5] != 0)
					{
						num4 = OrderToolbar();
						if (num4 == -1)
						{
							return false;
						}
						if (num4 != 0)
						{
							blockPtr[num5] += 1 << reasonCollection.reasonCollection;
						}
						num5 = dataHandle[num++ % dataHandle.Length];
					}
					num7++;
				}
				while (num7 <= num9);
				blockPtr[num5] = num3 << reasonCollection.reasonCollection;
			}
			return true;
		}

		/// <summary>
		/// Runs once after all scans. For every MCU it dequantizes and inverse-transforms each
		/// block, writes upsampled pixels back into the same plane and applies the color transform.
		/// </summary>
		private void RebuildSelection()
		{
			int[] array = new int[64];
			int[] array2 = new int[64];
			int num = 0;
			while (num < lastCaption)
			{
				int num2 = 0;
				while (num2 < namesInstance)
				{
					for (int i = 0; i < currentKeywords; i++)
					{
						short[] quant = syncObjectID[firstTimer[i].windowDisposed];
						int dataMap = firstTimer[i].dataMap;
						int addressPosition = firstTimer[i].addressPosition;
						int num3 = this.addressPosition / dataMap;
						int num4 = windowDisposed / addressPosition;
						int num5 = num3 / 8;
						int num6 = num4 / 8;
						for (int j = 0; j < windowDisposed; j += num4)
						{
							for (int k = 0; k < this.addressPosition; k += num3)
							{
								int[] array3 = nextGenerator[i];
								// The block's coefficients are copied into array before any pixel
								// is written, so overwriting the block's own area in place is
								// harmless.
								int num7 = (num + j) * namesInstance + (num2 + k);
								int num8 = 0;
								int num9 = 0;
								while (num8 < 8)
								{
									array[num9] = array3[num7];
									array[num9 + 1] = array3[num7 + 1];
									array[num9 + 2] = array3[num7 + 2];
									array[num9 + 3] = array3[num7 + 3];
									array[num9 + 4] = array3[num7 + 4];
									array[num9 + 5] = array3[num7 + 5];
									array[num9 + 6] = array3[num7 + 6];
									array[num9 + 7] = array3[num7 + 7];
									num7 += namesInstance * num6;
									num8++;
									num9 += 8;
								}
								DeploySelection(quant, array, array2);
								array3 = nextGenerator[i];
								num7 = (num + j) * namesInstance + (num2 + k);
								if (num5 == 1 && num6 == 1)
								{
									num8 = 0;
									num9 = 0;
									while (num8 < 8)
									{
										// The & 0xFF keeps each stored pixel within a byte.
										array3[num7] = (array2[num9] & 0xFF);
										array3[num7 + 1] = (array2[num9 + 1] & 0xFF);
										array3[num7 + 2] = (array2[num9 + 2] & 0xFF);
										array3[num7 + 3] = (array2[num9 + 3] & 0xFF);
										array3[num7 + 4] = (array2[num9 + 4] & 0xFF);
										array3[num7 + 5] = (array2[num9 + 5] & 0xFF);
										array3[num7 + 6] = (array2[num9 + 6] & 0xFF);
										array3[num7 + 7] = (array2[num9 + 7] & 0xFF);
										num7 += namesInstance;
										num8++;
										num9 += 8;
									}
								}
								else if (num5 == 2 && num6 == 2)
								{
									int num10 = num7 + namesInstance;
									num8 = 0;
									num9 = 0;
									while (num8 < 16)
									{
										array3[num7] = (array3[num7 + 1] = (array3[num10] = (array3[num10 + 1] = (array2[num9] & 0xFF))));
										array3[num7 + 2] = (array3[num7 + 3] = (array3[num10 + 2] = (array3[num10 + 3] = (array2[num9 + 1] & 0xFF))));
										array3[num7 + 4] = (array3[num7 + 5] = (array3[num10 + 4] = (array3[num10 + 5] = (array2[num9 + 2] & 0xFF))));
										array3[num7 + 6] = (array3[num7 + 7] = (array3[num10 + 6] = (array3[num10 + 7] = (array2[num9 + 3] & 0xFF))));
										array3[num7 + 8] = (array3[num7 + 9] = (array3[num10 + 8] = (array3[num10 + 9] = (array2[num9 + 4] & 0xFF))));
										array3[num7 + 10] = (array3[num7 + 11] = (array3[num10 + 10] = (array3[num10 + 11] = (array2[num9 + 5] & 0xFF))));
										array3[num7 + 12] = (array3[num7 + 13] = (array3[num10 + 12] = (array3[num10 + 13] = (array2[num9 + 6] & 0xFF))));
										array3[num7 + 14] = (array3[num7 + 15] = (array3[num10 + 14] = (array3[num10 + 15] = (array2[num9 + 7] & 0xFF))));
										num7 += namesInstance * 2;
										num10 += namesInstance * 2;
										num8 += 2;
										num9 += 8;
									}
								}
								else
								{
									num9 = 0;
									num8 = 0;
									while (num8 < 8)
									{
										int num12 = 0;
										int num13 = 0;
										while (num12 < 8)
										{
											int num14 = num7 + num13;
											for (int l = 0; l < num6; l++)
											{
												for (int m = 0; m < num5; m++)
												{
													array3[num14 + m] = (array2[num9] & 0xFF);
												}
												num14 += namesInstance;
											}
											num9++;
											num12++;
											num13 += num5;
										}
										num7 += namesInstance * num6;
										num8++;
									}
								}
							}
						}
					}
					// Color conversion covers this MCU's columns in every row of the MCU, with the
					// same fixed-point scheme as QuotePackage.
					if (currentColor != 0)
					{
						if (currentKeywords == 3)
						{
							for (int n = 0; n < windowDisposed; n++)
							{
								int[] obj = nextGenerator[0];
								int num15 = (num + n) * namesInstance + num2;
								int[] array4 = nextGenerator[1];
								int num16 = (num + n) * namesInstance + num2;
								int[] obj2 = nextGenerator[2];
								int num17 = (num + n) * namesInstance + num2;
								for (int num24 = 0; num24 < this.addressPosition; num24++)
								{
									int num18 = obj[num15];
									int num19 = array4[num16] - 128;
									int num20 = obj2[num17] - 128;
									int num21 = ((num18 << 16) + 91881 * num20 + 32768) >> 16;
									obj[num15++] = managerToken[256 + num21];
									num21 = ((num18 << 16) + -22553 * num19 + -46802 * num20 + 32768) >> 16;
									array4[num16++] = managerToken[256 + num21];
									num21 = ((num18 << 16) + cancelDisposed * num19 + 32768) >> 16;
									obj2[num17++] = managerToken[256 + num21];
								}
							}
						}
						else if (currentKeywords == 4)
						{
							for (int n = 0; n < windowDisposed; n++)
							{
								int[] obj3 = nextGenerator[0];
								int num22 = (num + n) * namesInstance + num2;
								int[] array4 = nextGenerator[1];
								int num23 = (num + n) * namesInstance + num2;
								int[] obj2 = nextGenerator[2];
								int num17 = (num + n) * namesInstance + num2;
								for (int num24 = 0; num24 < this.addressPosition; num24++)
								{
									int num18 = obj3[num22];
									int num19 = array4[num23] - 128;
									int num20 = obj2[num17] - 128;
									int num21 = ((num18 << 16) + 91881 * num20 + 32768) >> 16;
									obj3[num22++] = 255 - managerToken[256 + num21];
									num21 = ((num18 << 16) + -22553 * num19 + -46802 * num20 + 32768) >> 16;
									array4[num23++] = 255 - managerToken[256 + num21];
									num21 = ((num18 << 16) + cancelDisposed * num19 + 32768) >> 16;
									obj2[num17++] = 255 - managerToken[256 + num21];
								}
							}
						}
					}
					num2 += this.addressPosition;
				}
				num += windowDisposed;
			}
		}

		/// <summary>
		/// Inverse-transforms one block: data is multiplied by quant in place, passed through rows,
		/// then columns, in integer fixed point. The level-shifted, clamped pixels go into output.
		/// </summary>
		private void DeploySelection(short[] quant, int[] data, int[] output)
		{
			for (int i = 0; i < 64; i++)
			{
				data[i] *= quant[i];
			}
			for (int i = 0; i < 64; i += 8)
			{
				// A row with only its first value nonzero transforms to a constant row, so the
				// full butterfly is skipped.
				if (data[i + 1] == 0 && data[i + 2] == 0 && data[i + 3] == 0 && data[i + 4] == 0 && data[i + 5] == 0 && data[i + 6] == 0 && data[i + 7] == 0)
				{
					int num10 = (5793 * data[i] + 512) >> 10;
					data[i] = num10;
					data[i + 1] = num10;
					data[i + 2] = num10;
					data[i + 3] = num10;
					data[i + 4] = num10;
					data[i + 5] = num10;
					data[i + 6] = num10;
					data[i + 7] = num10;
					continue;
				}
				int num = (5793 * data[i] + 128) >> 8;
				int num2 = (5793 * data[i + 4] + 128) >> 8;
				int num3 = data[i + 2];
				int num4 = data[i + 6];
				int num5 = (2896 * (data[i + 1] - data[i + 7]) + 128) >> 8;
				int num6 = (2896 * (data[i + 1] + data[i + 7]) + 128) >> 8;
				int num7 = data[i + 3] << 4;
				int num8 = data[i + 5] << 4;
				int num9 = (num - num2 + 1) >> 1;
				num = (num + num2 + 1) >> 1;
				num2 = num9;
				num9 = ((num3 * 3784 + num4 * 1567 + 128) >> 8);
				num3 = ((num3 * 1567 - num4 * 3784 + 128) >> 8);
				num4 = num9;
				num9 = (num5 - num8 + 1) >> 1;
				num5 = (num5 + num8 + 1) >> 1;
				num8 = num9;
				num9 = (num6 + num7 + 1) >> 1;
				num7 = (num6 - num7 + 1) >> 1;
				num6 = num9;
				num9 = (num - num4 + 1) >> 1;
				num = (num + num4 + 1) >> 1;
				num4 = num9;
				num9 = (num2 - num3 + 1) >> 1;
				num2 = (num2 + num3 + 1) >> 1;
				num3 = num9;
				num9 = ((num5 * 2276 + num6 * 3406 + 2048) >> 12);
				num5 = ((num5 * 3406 - num6 * 2276 + 2048) >> 12);
				num6 = num9;
				num9 = ((num7 * 799 + num8 * 4017 + 2048) >> 12);
				num7 = ((num7 * 4017 - num8 * 799 + 2048) >> 12);
				num8 = num9;
				data[i] = num + num6;
				data[i + 7] = num - num6;
				data[i + 1] = num2 + num8;
				data[i + 6] = num2 - num8;
				data[i + 2] = num3 + num7;
				data[i + 5] = num3 - num7;
				data[i + 3] = num4 + num5;
				data[i + 4] = num4 - num5;
			}
			for (int i = 0; i < 8; i++)
			{
				// The same shortcut for columns, with the column pass's larger final shift.
				if (data[i + 8] == 0 && data[i + 16] == 0 && data[i + 24] == 0 && data[i + 32] == 0 && data[i + 40] == 0 && data[i + 48] == 0 && data[i + 56] == 0)
				{
					int num10 = (5793 * data[i] + 8192) >> 14;
					data[i] = num10;
					data[i + 8] = num10;
					data[i + 16] = num10;
					data[i + 24] = num10;
					data[i + 32] = num10;
					data[i + 40] = num10;
					data[i + 48] = num10;
					data[i + 56] = num10;
					continue;
				}
				int num = (5793 * data[i] + 2048) >> 12;
				int num2 = (5793 * data[i + 32] + 2048) >> 12;
				int num3 = data[i + 16];
				int num4 = data[i + 48];
				int num5 = (2896 * (data[i + 8] - data[i + 56]) + 2048) >> 12;
				int num6 = (2896 * (data[i + 8] + data[i + 56]) + 2048) >> 12;
				int num7 = data[i + 24];
				int num8 = data[i + 40];
				int num9 = (num - num2 + 1) >> 1;
				num = (num + num2 + 1) >> 1;
				num2 = num9;
				num9 = ((num3 * 3784 + num4 * 1567 + 2048) >> 12);
				num3 = ((num3 * 1567 - num4 * 3784 + 2048) >> 12);
				num4 = num9;
				num9 = (num5 - num8 + 1) >> 1;
				num5 = (num5 + num8 + 1) >> 1;
				num8 = num9;
				num9 = (num6 + num7 + 1) >> 1;
				num7 = (num6 - num7 + 1) >> 1;
				num6 = num9;
				num9 = (num - num4 + 1) >> 1;
				num = (num + num4 + 1) >> 1;
				num4 = num9;
				num9 = (num2 - num3 + 1) >> 1;
				num2 = (num2 + num3 + 1) >> 1;
				num3 = num9;
				num9 = ((num5 * 2276 + num6 * 3406 + 2048) >> 12);
				num5 = ((num5 * 3406 - num6 * 2276 + 2048) >> 12);
				num6 = num9;
				num9 = ((num7 * 799 + num8 * 4017 + 2048) >> 12);
				num7 = ((num7 * 4017 - num8 * 799 + 2048) >> 12);
				num8 = num9;
				data[i] = num + num6;
				data[i + 56] = num - num6;
				data[i + 8] = num2 + num8;
				data[i + 48] = num2 - num8;
				data[i + 16] = num3 + num7;
				data[i + 40] = num3 - num7;
				data[i + 24] = num4 + num5;
				data[i + 32] = num4 - num5;
			}
			for (int i = 0; i < 64; i++)
			{
				// Adding 384 = 256 + 128 both indexes the clamp table and adds the 128 level
				// shift, while +8 rounds the divide by 16. Example: 0 maps to index 384, which
				// gives 128.
				int num = 384 + ((data[i] + 8) >> 4);
				// An index outside the table leaves that output entry unchanged.
				if (num >= 0 && num < managerToken.Length)
				{
					output[i] = managerToken[num];
				}
			}
		}

		/// <summary>
		/// Reads a canonical Huffman code bit by bit, up to 16 bits. At each length it checks
		/// whether the code falls among that length's codes, then returns the symbol. It returns
		/// 9999 on a read failure or when no code matches.
		/// </summary>
		private int AllocateToolbar(PageStack dcTablePtr)
		{
			short num = 0;
			int num2 = 0;
			do
			{
				int num3;
				if ((num3 = OrderToolbar()) == -1)
				{
					break;
				}
				num = (short)((num << 1) + num3);
				num2++;
				// dataMap holds the first code of each length and addressPosition the count of
				// codes. currentUrl gives the offset of that length's first symbol in
				// windowDisposed.
				if (num >= dcTablePtr.dataMap[num2] && num - dcTablePtr.dataMap[num2] < dcTablePtr.addressPosition[num2])
				{
					num -= dcTablePtr.dataMap[num2];
					return dcTablePtr.windowDisposed[dcTablePtr.currentUrl[num2] + num];
				}
			}
			while (num2 < 16);
			return 9999;
		}

		/// <summary>
		/// Reads an n-bit value and sign-extends it. Values below 2^(n-1) are negative: for n = 3,
		/// bits 010 give 2 - 7 = -5 and bits 110 give 6. With n = 0 no bits are read and the result
		/// is 0.
		/// </summary>
		private int ConnectCondition(int currentUrl)
		{
			int num = 0;
			for (int i = 0; i < currentUrl; i++)
			{
				int num2;
				if ((num2 = OrderToolbar()) == -1)
				{
					return 9999;
				}
				num = (num << 1) + num2;
			}
			if (num < 1 << currentUrl - 1)
			{
				num -= (1 << currentUrl) - 1;
			}
			return num;
		}

		/// <summary>
		/// Returns the next entropy bit, most significant first, or -1. A 255 byte must be followed
		/// by 0, with extra 255 fill bytes skipped, and then counts as the data byte 255; any other
		/// following byte ends the data.
		/// </summary>
		private int OrderToolbar()
		{
			if (versionLength == 0)
			{
				int num;
				if ((num = TestDockingPane()) == -1)
				{
					return -1;
				}
				if (num == 255)
				{
					int num2;
					do
					{
						num2 = TestDockingPane();
					}
					while (num2 == 255);
					if (num2 != 0)
					{
						return -1;
					}
				}
				filterEnabled = num;
				versionLength = 8;
			}
			int result = (filterEnabled >> --versionLength) & 1;
			return result;
		}

		/// <summary>
		/// Handles markers until a scan header is parsed, which returns true. End of stream, marker
		/// 217, an unknown code below 224 or a failing segment returns false. Unhandled codes from
		/// 224 up are skipped by their length.
		/// </summary>
		internal bool ChangeToolbox()
		{
			int num = 0;
			bool flag = false;
			while (!flag)
			{
				num = CloneReference();
				switch (num)
				{
					case -1:
						return false;
					case 192:
					case 193:
						if (!ExtractLine())
						{
							return false;
						}
						continue;
					case 194:
						if (!EditCondition())
						{
							return false;
						}
						continue;
					case 196:
						if (!SplitAssembly())
						{
							return false;
						}
						continue;
					case 216:
						continue;
					case 217:
						return false;
					case 218:
						if (!ExtractEditor())
						{
							return false;
						}
						flag = true;
						continue;
					case 219:
						if (!ChangeConfig())
						{
							return false;
						}
						continue;
					case 221:
						if (!ProcessBitmap())
						{
							return false;
						}
						continue;
					case 224:
						if (!DeleteActivity())
						{
							return false;
						}
						continue;
					case 225:
						SortConfig();
						continue;
					case 238:
						if (!ReduceNode())
						{
							return false;
						}
						continue;
				}
				if (num >= 224)
				{
					int num2 = QuoteMenu() - 2;
					for (int i = 0; i < num2; i++)
					{
						TestDockingPane();
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Parses a sequential frame header: precision must be 8, followed by height, width and
		/// component count. Each component gets an identifier, 1..4 sampling factors and a
		/// quantization table index below 4.
		/// </summary>
		private bool ExtractLine()
		{
			QuoteMenu();
			int num = TestDockingPane();
			parentValues = QuoteMenu();
			childPath = QuoteMenu();
			currentKeywords = TestDockingPane();
			if (currentKeywords <= 0 || currentKeywords > 4)
			{
				currentKeywords = 0;
				return false;
			}
			if (num != 8)
			{
				return false;
			}
			// A height of 0 is accepted here; OrderDatabase's argument can replace it.
			if (childPath <= 0 || parentValues < 0)
			{
				return false;
			}
			for (int i = 0; i < currentKeywords; i++)
			{
				firstTimer[i] = new MethodScope();
				firstTimer[i].currentUrl = TestDockingPane();
				int num2 = TestDockingPane();
				firstTimer[i].dataMap = (num2 >> 4) & 0xF;
				firstTimer[i].addressPosition = num2 & 0xF;
				firstTimer[i].windowDisposed = TestDockingPane();
				if (firstTimer[i].dataMap < 1 || firstTimer[i].dataMap > 4 || firstTimer[i].addressPosition < 1 || firstTimer[i].addressPosition > 4 || firstTimer[i].windowDisposed < 0 || firstTimer[i].windowDisposed >= 4)
				{
					return false;
				}
			}
			currentUrl = false;
			return true;
		}

		/// <summary>
		/// Parses a frame header exactly as ExtractLine does, but marks the image as progressive.
		/// </summary>
		private bool EditCondition()
		{
			int num = QuoteMenu();
			int num2 = TestDockingPane();
			parentValues = QuoteMenu();
			childPath = QuoteMenu();
			currentKeywords = TestDockingPane();
			if (currentKeywords <= 0 || currentKeywords > 4)
			{
				currentKeywords = 0;
				return false;
			}
			if (num2 != 8)
			{
				return false;
			}
			if (childPath <= 0 || parentValues < 0)
			{
				return false;
			}
			for (int i = 0; i < currentKeywords; i++)
			{
				firstTimer[i] = new MethodScope();
				firstTimer[i].currentUrl = TestDockingPane();
				int num3 = TestDockingPane();
				firstTimer[i].dataMap = (num3 >> 4) & 0xF;
				firstTimer[i].addressPosition = num3 & 0xF;
				firstTimer[i].windowDisposed = TestDockingPane();
				if (firstTimer[i].dataMap < 1 || firstTimer[i].dataMap > 4 || firstTimer[i].addressPosition < 1 || firstTimer[i].addressPosition > 4 || firstTimer[i].windowDisposed < 0 || firstTimer[i].windowDisposed >= 4)
				{
					return false;
				}
			}
			currentUrl = true;
			return true;
		}

		/// <summary>
		/// Parses a scan header: component count, then for each component its frame match and table
		/// indices. It ends with the coefficient range and approximation nibbles.
		/// </summary>
		private bool ExtractEditor()
		{
			int num = QuoteMenu() - 2;
			reasonCollection.dataMap = TestDockingPane();
			if (reasonCollection.dataMap <= 0 || reasonCollection.dataMap > 4)
			{
				reasonCollection.dataMap = 0;
				return false;
			}
			// The length must fit the component count: for 3 components it must be 2 * 3 + 6 = 12.
			if (--num != 2 * reasonCollection.dataMap + 3)
			{
				return false;
			}
			if (reasonCollection.dataMap > currentKeywords)
			{
				return false;
			}
			dataMap = ((reasonCollection.dataMap == currentKeywords) ? true : false);
			for (int i = 0; i < currentKeywords; i++)
			{
				reasonCollection.currentUrl[i] = false;
			}
			for (int i = 0; i < reasonCollection.dataMap; i++)
			{
				int num2 = TestDockingPane();
				int num3 = 0;
				// The scan component usually sits at the same index as in the frame; otherwise the
				// frame is searched by identifier.
				if (num2 == firstTimer[i].currentUrl)
				{
					num3 = i;
				}
				else
				{
					for (num3 = 0; num3 < currentKeywords && num2 != firstTimer[num3].currentUrl; num3++)
					{
					}
					if (num3 == currentKeywords)
					{
						return false;
					}
				}
				reasonCollection.currentUrl[num3] = true;
				int num4 = TestDockingPane();
				// The high nibble selects the DC table and the low nibble the AC table.
				reasonCollection.addressPosition[num3] = (num4 >> 4) & 0xF;
				reasonCollection.windowDisposed[num3] = num4 & 0xF;
				if (reasonCollection.addressPosition[num3] >= 4 || reasonCollection.windowDisposed[num3] >= 4)
				{
					return false;
				}
			}
			reasonCollection.namesInstance = TestDockingPane();
			reasonCollection.lastCaption = TestDockingPane();
			// The coefficient range is checked only for progressive scans.
			if (currentUrl && (reasonCollection.namesInstance < 0 || reasonCollection.namesInstance > 63 || reasonCollection.lastCaption < 0 || reasonCollection.lastCaption > 63))
			{
				return false;
			}
			int num5 = TestDockingPane();
			reasonCollection.firstTimer = (num5 >> 4) & 0xF;
			reasonCollection.reasonCollection = num5 & 0xF;
			return true;
		}

		/// <summary>
		/// Reads quantization tables until the segment length is used up. A high nibble of 1 means
		/// 16-bit entries, 129 bytes per table; otherwise entries are 8-bit, 65 bytes per table.
		/// </summary>
		private bool ChangeConfig()
		{
			int num = QuoteMenu() - 2;
			while (num > 0)
			{
				int num2 = TestDockingPane();
				int num3 = (num2 >> 4) & 0xF;
				num2 &= 0xF;
				if (num3 > 1 || num2 >= 4)
				{
					return false;
				}
				if (num2 == nextUserData)
				{
					nextUserData = num2 + 1;
				}
				for (int i = 0; i < 64; i++)
				{
					if (num3 != 0)
					{
						// Entries arrive in coded order and are stored at their block positions.
						syncObjectID[num2][dataHandle[i]] = (short)QuoteMenu();
					}
					else
					{
						syncObjectID[num2][dataHandle[i]] = (short)TestDockingPane();
					}
				}
				if (num3 != 0)
				{
					num -= 129;
				}
				else
				{
					num -= 65;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads Huffman tables until the segment length is used up. Bit 0x10 sends a table to the
		/// set used for AC, and the low nibble picks one of four slots.
		/// </summary>
		private bool SplitAssembly()
		{
			int num = QuoteMenu() - 2;
			while (num > 0)
			{
				int num2 = TestDockingPane();
				num--;
				if ((num2 & 0xF) >= 4)
				{
					return false;
				}
				PageStack pageStack;
				if ((num2 & 0x10) != 0)
				{
					num2 &= 0xF;
					if (num2 >= previousValues)
					{
						previousValues = num2 + 1;
					}
					pageStack = timer[num2];
				}
				else
				{
					num2 &= 0xF;
					if (num2 >= currentAddress)
					{
						currentAddress = num2 + 1;
					}
					pageStack = addressToken[num2];
				}
				int num3 = 0;
				int num4 = 0;
				// Builds canonical codes from the 16 length counts. Example: counts 0, 1, 5 give
				// length 2 the first code 0 and length 3 the first code (0 + 1) << 1 = 2, so codes
				// 2..6.
				for (int i = 1; i <= 16; i++)
				{
					int num5 = TestDockingPane();
					pageStack.currentUrl[i] = num3;
					pageStack.dataMap[i] = (short)num4;
					pageStack.addressPosition[i] = (short)num5;
					num3 += num5;
					num4 = (num4 + num5) << 1;
				}
				num -= 16;
				// Rejects tables whose symbol count exceeds the symbol array.
				if (num3 > pageStack.windowDisposed.Length)
				{
					return false;
				}
				for (int i = 0; i < num3; i++)
				{
					pageStack.windowDisposed[i] = TestDockingPane();
				}
				num -= num3;
			}
			return true;
		}

		/// <summary>
		/// Reads the restart interval; the segment length must be exactly 4.
		/// </summary>
		private bool ProcessBitmap()
		{
			if (QuoteMenu() != 4)
			{
				return false;
			}
			pathID = QuoteMenu();
			return true;
		}

		/// <summary>
		/// Skips a 224 segment, noting whether its first five bytes spell JFIF followed by a zero
		/// byte; that note affects the color decision.
		/// </summary>
		private bool DeleteActivity()
		{
			char[] array = new char[5];
			int num = QuoteMenu();
			num -= 2;
			if (num >= 5)
			{
				for (int i = 0; i < 5; i++)
				{
					int num2;
					if ((num2 = TestDockingPane()) == -1)
					{
						return false;
					}
					array[i] = (char)num2;
				}
				num -= 5;
				if (array[0] == 'J' && array[1] == 'F' && array[2] == 'I' && array[3] == 'F' && array[4] == '\0')
				{
					previousMessage = true;
				}
			}
			while (num > 0)
			{
				if (TestDockingPane() == -1)
				{
					return false;
				}
				num--;
			}
			return true;
		}

		/// <summary>
		/// Reads the first 12 bytes of a 238 segment. If they contain Adobe, the 12th byte becomes
		/// the color transform setting and optionsList is set. The rest of the segment is then
		/// skipped.
		/// </summary>
		private bool ReduceNode()
		{
			char[] array = new char[12];
			int num = QuoteMenu();
			if (num < 14)
			{
				return false;
			}
			for (int i = 0; i < 12; i++)
			{
				int num2;
				if ((num2 = TestDockingPane()) == -1)
				{
					return false;
				}
				array[i] = (char)num2;
			}
			string text = new string(array);
			if (text.IndexOf("Adobe") == -1)
			{
				return false;
			}
			currentColor = array[11];
			optionsList = true;
			for (int j = 14; j < num; j++)
			{
				if (TestDockingPane() == -1)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads a 225 segment into memory. It needs a four-byte signature followed by a 16-bit
		/// zero, then parses the rest with AssistantHelper. If the first directory has the
		/// BitmapScope.currentAddress entry, its value is kept for CopyMenu.
		/// </summary>
		private void SortConfig()
		{
			byte[] array = new byte[64];
			int num = Services.PdfNumberReader.ReadUShort(cancelCollection, array) - 2;
			byte[] array2 = new byte[num];
			int num2 = cancelCollection.Read(array2, 0, array2.Length);
			MemoryStream memoryStream = new MemoryStream(array2);
			memoryStream.Read(array, 0, 4);
			if (array[0] != 69 || array[1] != 120 || array[2] != 105 || array[3] != 102 || Services.PdfNumberReader.ReadUShort(memoryStream, array) != 0)
			{
				return;
			}
			long position = memoryStream.Position;
			AssistantHelper assistantHelper = new AssistantHelper();
			assistantHelper.ReduceStream(memoryStream, position, false, false);
			if (assistantHelper.BatchBuildStream[0].DirectoryEntries.TryGetValue(BitmapScope.currentAddress, out ReferenceAttribute value))
			{
				previousCaption = (int)value.ValueOrOffset;
			}
		}

		/// <summary>
		/// Checks that the next marker is 217.
		/// </summary>
		private bool SaveTreeNode()
		{
			if (CloneReference() != 217)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Scans forward for the next marker and returns its code, or -1 at end of stream. A 255
		/// followed by 0 is stuffed data and is passed over.
		/// </summary>
		private int CloneReference()
		{
			int num;
			while (true)
			{
				if ((num = TestDockingPane()) != 255 && num != -1)
				{
					continue;
				}
				do
				{
					num = TestDockingPane();
				}
				while (num == 255);
				if (num != 0)
				{
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Reads a big-endian 16-bit value, or -1 if the stream ends.
		/// </summary>
		private int QuoteMenu()
		{
			int num;
			if ((num = TestDockingPane()) == -1)
			{
				return -1;
			}
			int num2;
			if ((num2 = TestDockingPane()) == -1)
			{
				return -1;
			}
			return (num << 8) + num2;
		}

		private int TestDockingPane()
		{
			return cancelCollection.ReadByte();
		}
	}
}
