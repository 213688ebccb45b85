/*
 * Turns one TIFF frame, described by a tag table keyed by MenuItemOptions, into a PDF image stream
 * dictionary with an optional soft mask. Callers fill the table through ReduceReference. The
 * loaders (TestAddin, EditOptions, AttachMenu, SelectToolbar) then read strip offsets and data,
 * the color map and the per-sample arrays from outputInstance.HidePane into fields, and
 * DisposeActivity builds the dictionary from those fields. With the constructor flag false, strip
 * data is decoded, re-encoded and attached at once. With it true, PartitionQueue streams are
 * returned whose childHandler events later run Uncheck (image) and GenerateTextFile (alpha), which
 * re-read the strips and push compressed bytes to a SolutionConverter.
 */
#pragma warning disable IDE0009 // Member access should be qualified.

using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
	class PageContext
	{
		/// <summary>
		/// Mode flag from the constructor; true means CheckPlugin returns PartitionQueue streams
		/// filled later by Uncheck and GenerateTextFile, false means data is built immediately from
		/// nodeCount.
		/// </summary>
		private bool currentCancel;

		/// <summary>
		/// Compression value set by DisposeActivity; Uncheck and GenerateTextFile switch on it, so
		/// DisposeActivity must run before either callback fires.
		/// </summary>
		private ComponentOptions previousManager;

		/// <summary>
		/// Photometric value set by DisposeActivity; picks the color space and, in the callbacks,
		/// the channel count.
		/// </summary>
		private ResourceConverter activeNode;

		/// <summary>
		/// Set by DisposeActivity from the planar configuration tag (default 1); the callbacks undo
		/// horizontal differencing when it equals 2.
		/// </summary>
		private int namesInstance;

		/// <summary>
		/// Source of all reads: HidePane is the seekable stream, and ExitForm/ViewForm read one
		/// array entry from its current position.
		/// </summary>
		private PluginContext outputInstance;

		private Dictionary<MenuItemOptions, MenuAttribute> containerMap; // ifd metadata

		/// <summary>
		/// Filled by ClearBitmap; set to null whenever the offsets or byte counts cannot be read or
		/// disagree in length, which every caller tests before using it.
		/// </summary>
		private uint[] keywordsToken; // strip offsets

		/// <summary>
		/// Parallel to keywordsToken; entry i is the length of the strip starting at
		/// keywordsToken[i].
		/// </summary>
		private uint[] childHandler; // strip byte counts

		/// <summary>
		/// Strips loaded by ResolveMethod; the eager branches of CheckPlugin read only this list.
		/// </summary>
		private List<byte[]> nodeCount; // strip data

		/// <summary>
		/// Strips loaded by OrderStub, exposed through UnregisterServer.
		/// </summary>
		private List<byte[]> captionInitialized; // strip data

		/// <summary>
		/// One entry per sample as read by AttachMenu; CheckPlugin uses entry 0 as BitsPerComponent
		/// and the length as the sample count per pixel.
		/// </summary>
		private uint[] messageList;

		/// <summary>
		/// Filled by SelectToolbar; a non-null value makes CheckPlugin and the callbacks treat
		/// pixels as having an extra alpha byte that goes to the soft mask.
		/// </summary>
		private uint[] nextOptions;

		/// <summary>
		/// Color map bytes built by EditOptions as interleaved triples, three bytes per palette
		/// entry.
		/// </summary>
		private byte[] nextId;

		/// <summary>
		/// Reset in CheckPlugin and raised by DisableSolution when any alpha byte is below 255; an
		/// all-opaque alpha channel leads to the soft mask being dropped.
		/// </summary>
		private bool hasTransparentAlpha;

		/// <summary>
		/// The first argument becomes outputInstance and the bool becomes the mode flag; the tag
		/// map and both strip lists start empty and are never replaced, so the properties below
		/// hand out live references.
		/// </summary>
		internal PageContext(PluginContext currentCancel, bool previousManager)
		{
			this.outputInstance = currentCancel;
			this.currentCancel = previousManager;
			this.containerMap = new Dictionary<MenuItemOptions, MenuAttribute>();
			this.nodeCount = new List<byte[]>();
			this.captionInitialized = new List<byte[]>();
		}

		internal Dictionary<MenuItemOptions, MenuAttribute> ReduceReference
		{
			get { return this.containerMap; }
		}

		internal List<byte[]> EnableOutline
		{
			get { return this.nodeCount; }
		}

		internal List<byte[]> UnregisterServer
		{
			get { return this.captionInitialized; }
		}

		internal byte[] TestEditor
		{
			get { return this.nextId; }
			set { this.nextId = value; }
		}

		internal uint[] ChangeOutline
		{
			get { return this.messageList; }
			set { this.messageList = value; }
		}

		internal uint[] AllocateDomain
		{
			get { return this.nextOptions; }
			set { this.nextOptions = value; }
		}

		/// <summary>
		/// Image width, taken as the integer value of the activeNode tag, or -1 when that tag is
		/// absent; CheckPlugin writes it straight into Width and Columns.
		/// </summary>
		internal int AllocateConnection
		{
			get
			{
				int result = -1;

				if (this.containerMap.ContainsKey(MenuItemOptions.activeNode))
					result = (int)this.containerMap[MenuItemOptions.activeNode].HidePane;

				return result;
			}
		}

		/// <summary>
		/// Image height from the namesInstance tag, -1 when absent; written into Height and given
		/// to each CcittEncoder.
		/// </summary>
		internal int BuildDomain
		{
			get
			{
				int result = -1;

				if (this.containerMap.ContainsKey(MenuItemOptions.namesInstance))
					result = (int)this.containerMap[MenuItemOptions.namesInstance].HidePane;

				return result;
			}
		}

		/// <summary>
		/// Reads SortOutline of the parentName tag, truncated to int before widening, so 72.9 gives
		/// 72.0; 0 when the tag is absent.
		/// </summary>
		internal double DisconnectBookmark
		{
			get
			{
				double result = 0;

				if (this.containerMap.ContainsKey(MenuItemOptions.parentName))
					result = (int)this.containerMap[MenuItemOptions.parentName].SortOutline;

				return result;
			}
		}

		/// <summary>
		/// Same as DisconnectBookmark but for the childOutput tag; 0 when absent.
		/// </summary>
		internal double OpenPath
		{
			get
			{
				double result = 0;

				if (this.containerMap.ContainsKey(MenuItemOptions.childOutput))
					result = (int)this.containerMap[MenuItemOptions.childOutput].SortOutline;

				return result;
			}
		}

		/// <summary>
		/// Integer value of the lockHandle tag, -1 when absent.
		/// </summary>
		internal int UnregisterProcess
		{
			get
			{
				int result = -1;

				if (this.containerMap.ContainsKey(MenuItemOptions.lockHandle))
					result = (int)this.containerMap[MenuItemOptions.lockHandle].HidePane;

				return result;
			}
		}

		/// <summary>
		/// Integer value of the syncObjectHeader tag, -1 when absent.
		/// </summary>
		internal int ToggleStore
		{
			get
			{
				int result = -1;

				if (this.containerMap.ContainsKey(MenuItemOptions.syncObjectHeader))
					result = (int)this.containerMap[MenuItemOptions.syncObjectHeader].HidePane;

				return result;
			}
		}

		/// <summary>
		/// Loads strips with one of two tag pairs: when both rootWrapper and dataHandle exist,
		/// OrderStub fills UnregisterServer and the second pair is ignored; otherwise, if
		/// variableCollection and pathPosition both exist, ResolveMethod fills EnableOutline.
		/// </summary>
		internal void TestAddin()
		{
			if (this.containerMap.ContainsKey(MenuItemOptions.rootWrapper))
			{
				if (this.containerMap.ContainsKey(MenuItemOptions.dataHandle))
				{
					OrderStub();
					return;
				}
			}
			if (this.containerMap.ContainsKey(MenuItemOptions.variableCollection) && this.containerMap.ContainsKey(MenuItemOptions.pathPosition))
				ResolveMethod();
		}

		/// <summary>
		/// Reads the offsets array, then the byte-count array, then each strip into
		/// captionInitialized. Any failed check returns silently, keeping the strips already added.
		/// </summary>
		internal void OrderStub()
		{
			if (this.containerMap.ContainsKey(MenuItemOptions.rootWrapper))
			{
				if (this.containerMap.ContainsKey(MenuItemOptions.dataHandle))
				{
					var strip_offsets_tag = this.containerMap[MenuItemOptions.rootWrapper];
					// A count of 1 means the value is stored inline in HidePane, so no bounds
					// check is needed; otherwise HidePane is an offset and count*2 bytes must fit
					// in the stream.
					if (strip_offsets_tag.ConnectDirectory != 1 && !this.FitsInStream(strip_offsets_tag.HidePane, 2L * strip_offsets_tag.ConnectDirectory))
						return;

					var offsets = new uint[strip_offsets_tag.ConnectDirectory];
					if (offsets.Length == 1)
						offsets[0] = strip_offsets_tag.HidePane;
					else
					{
						outputInstance.HidePane.Seek(strip_offsets_tag.HidePane, SeekOrigin.Begin);

						for (int index = 0; index < offsets.Length; index++)
						{
							// The entry reader is chosen from the tag's EditEditor: ExitForm when
							// it equals BookmarkLayout.activeNode, ViewForm otherwise.
							if (strip_offsets_tag.EditEditor == BookmarkLayout.activeNode)
								offsets[index] = outputInstance.ExitForm();
							else
								offsets[index] = outputInstance.ViewForm();
						}
					}

					var strip_byte_counts_tag = this.containerMap[MenuItemOptions.dataHandle];
					if (strip_byte_counts_tag.ConnectDirectory != 1 && !this.FitsInStream(strip_byte_counts_tag.HidePane, 2L * strip_byte_counts_tag.ConnectDirectory))
						return;

					var byte_counts = new uint[strip_byte_counts_tag.ConnectDirectory];
					if (byte_counts.Length == 1)
						byte_counts[0] = strip_byte_counts_tag.HidePane;
					else
					{
						var position = outputInstance.HidePane.Seek(strip_byte_counts_tag.HidePane, SeekOrigin.Begin);
						for (int index = 0; index < byte_counts.Length; index++)
						{
							if (strip_byte_counts_tag.EditEditor == BookmarkLayout.activeNode)
								byte_counts[index] = outputInstance.ExitForm();
							else
								byte_counts[index] = outputInstance.ViewForm();
						}
					}

					// Offsets and byte counts are paired by index, so a length mismatch loads
					// nothing at all.
					if (byte_counts.Length != offsets.Length)
						return;

					// loads the strip data.
					for (int index = 0; index < offsets.Length; index++)
					{
						// A strip that runs past the end of the stream stops the loop; earlier
						// strips remain in the list.
						if (!this.FitsInStream(offsets[index], byte_counts[index]))
							return;

						var strip_datum = new byte[byte_counts[index]];
						var position = outputInstance.HidePane.Seek(offsets[index], SeekOrigin.Begin);
						var read = outputInstance.HidePane.Read(strip_datum, 0, strip_datum.Length);
						// A short read also stops loading, so a truncated file yields fewer strips
						// rather than an exception.
						if (read != strip_datum.Length)
							return;

						this.captionInitialized.Add(strip_datum);
					}
				}
			}
		}

		/// <summary>
		/// True when [offset, offset+length) lies inside the stream. Comparing length against
		/// streamLength - offset avoids overflow; with a length of 100, offset 90 and length 20
		/// fail because 20 &gt; 10, while offset 100 and length 0 pass.
		/// </summary>
		private bool FitsInStream(long offset, long length)
		{
			long streamLength = outputInstance.HidePane.Length;
			return offset >= 0 && length >= 0 && offset <= streamLength && length <= streamLength - offset;
		}

		/// <summary>
		/// Fills keywordsToken and childHandler from the variableCollection and pathPosition tags,
		/// with the same inline-when-count-is-1 rule as OrderStub. Failure is signalled only by
		/// keywordsToken becoming null. When either tag is missing, both arrays are left as they
		/// were.
		/// </summary>
		private void ClearBitmap()
		{
			// retrieves the strip offsets and byte counts.
			if (this.containerMap.ContainsKey(MenuItemOptions.variableCollection))
			{
				if (this.containerMap.ContainsKey(MenuItemOptions.pathPosition))
				{
					var strip_offsets_tag = this.containerMap[MenuItemOptions.variableCollection];
					if (strip_offsets_tag.ConnectDirectory != 1 && !this.FitsInStream(strip_offsets_tag.HidePane, 2L * strip_offsets_tag.ConnectDirectory))
					{
						this.keywordsToken = null;
						return;
					}

					this.keywordsToken = new uint[strip_offsets_tag.ConnectDirectory];
					if (this.keywordsToken.Length == 1)
					{
						this.keywordsToken[0] = strip_offsets_tag.HidePane;
					}
					else
					{
						outputInstance.HidePane.Seek(strip_offsets_tag.HidePane, SeekOrigin.Begin);

						for (int index = 0; index < this.keywordsToken.Length; index++)
						{
							if (strip_offsets_tag.EditEditor == BookmarkLayout.activeNode)
								this.keywordsToken[index] = outputInstance.ExitForm();
							else
								this.keywordsToken[index] = outputInstance.ViewForm();
						}
					}

					var strip_byte_counts_tag = this.containerMap[MenuItemOptions.pathPosition];
					if (strip_byte_counts_tag.ConnectDirectory != 1 && !this.FitsInStream(strip_byte_counts_tag.HidePane, 2L * strip_byte_counts_tag.ConnectDirectory))
					{
						// Only keywordsToken is cleared here, because callers test that field
						// alone.
						this.keywordsToken = null;
						return;
					}

					this.childHandler = new uint[strip_byte_counts_tag.ConnectDirectory];
					if (this.childHandler.Length == 1)
					{
						this.childHandler[0] = strip_byte_counts_tag.HidePane;
					}
					else
					{
						var position = outputInstance.HidePane.Seek(strip_byte_counts_tag.HidePane, SeekOrigin.Begin);
						for (int index = 0; index < this.childHandler.Length; index++)
						{
							if (strip_byte_counts_tag.EditEditor == BookmarkLayout.activeNode)
								this.childHandler[index] = outputInstance.ExitForm();
							else
								this.childHandler[index] = outputInstance.ViewForm();
						}
					}

					// Equal lengths are what lets ResolveMethod, Uncheck and GenerateTextFile
					// index childHandler with the same index as keywordsToken.
					if (this.childHandler.Length != this.keywordsToken.Length)
						this.keywordsToken = null;
				}
			}
		}

		/// <summary>
		/// Calls ClearBitmap and then reads each strip into nodeCount. It stops at the first strip
		/// that is out of bounds or short, keeping the earlier ones.
		/// </summary>
		private void ResolveMethod()
		{
			this.ClearBitmap();

			if (this.keywordsToken != null)
			{
				// loads the strip data.
				for (int index = 0; index < this.keywordsToken.Length; index++)
				{
					if (!this.FitsInStream(this.keywordsToken[index], this.childHandler[index]))
						return;

					var strip_datum = new byte[this.childHandler[index]];
					var position = outputInstance.HidePane.Seek(this.keywordsToken[index], SeekOrigin.Begin);
					var read = outputInstance.HidePane.Read(strip_datum, 0, strip_datum.Length);
					if (read != strip_datum.Length)
						return;

					this.nodeCount.Add(strip_datum);
				}
			}
		}

		/// <summary>
		/// Builds TestEditor from the pathLength tag. The stream holds three planes of 16-bit
		/// entries one after another, and they are interleaved into RGB triples. A count of 768
		/// gives 256 colors and a 768-byte array.
		/// </summary>
		internal void EditOptions()
		{
			if (this.containerMap.ContainsKey(MenuItemOptions.pathLength))
			{
				var color_map_tag = this.containerMap[MenuItemOptions.pathLength];
				if (!this.FitsInStream(color_map_tag.HidePane, 2L * color_map_tag.ConnectDirectory))
					return;

				this.TestEditor = new byte[color_map_tag.ConnectDirectory];
				// Integer division; a count that is not a multiple of 3 leaves the trailing bytes
				// of TestEditor at zero.
				var num_colors = color_map_tag.ConnectDirectory / 3;

				var position = outputInstance.HidePane.Seek(color_map_tag.HidePane, SeekOrigin.Begin);

				// note that the color map entries must be read as ushort...
				var buffer = new byte[2];
				for (int index = 0; index < num_colors; index++)
				{
					var read = outputInstance.HidePane.Read(buffer, 0, buffer.Length);
					// The first byte is the high byte: bytes 0x80,0x00 give 32768.
					int value = 256 * buffer[0] + buffer[1];
					// Scales 0..65535 to 0..255 with rounding: 32768 gives 127.5+0.5, stored as
					// 128, and 65535 gives 255.
					this.TestEditor[3 * index] = (byte)(255 * value / 65535.0 + 0.5);
				}

				// The second plane fills the middle byte of each triple.
				for (int index = 0; index < num_colors; index++)
				{
					var read = outputInstance.HidePane.Read(buffer, 0, buffer.Length);
					int value = 256 * buffer[0] + buffer[1];
					this.TestEditor[3 * index + 1] = (byte)(255 * value / 65535.0 + 0.5);
				}

				// The third plane fills the last byte of each triple.
				for (int index = 0; index < num_colors; index++)
				{
					var read = outputInstance.HidePane.Read(buffer, 0, buffer.Length);
					int value = 256 * buffer[0] + buffer[1];
					this.TestEditor[3 * index + 2] = (byte)(255 * value / 65535.0 + 0.5);
				}
			}
		}

		/// <summary>
		/// Fills messageList from the outputInstance tag. A count of 1 is taken inline; otherwise
		/// the entries are read from the stream.
		/// </summary>
		internal void AttachMenu()
		{
			if (this.containerMap.ContainsKey(MenuItemOptions.outputInstance))
			{
				var bits_per_pixel_tag = this.containerMap[MenuItemOptions.outputInstance];
				if (bits_per_pixel_tag.ConnectDirectory == 1)
				{
					this.messageList = new uint[1];
					this.messageList[0] = bits_per_pixel_tag.HidePane;
					return;
				}

				if (!this.FitsInStream(bits_per_pixel_tag.HidePane, 2L * bits_per_pixel_tag.ConnectDirectory))
					return;

				outputInstance.HidePane.Seek(bits_per_pixel_tag.HidePane, SeekOrigin.Begin);
				messageList = new uint[bits_per_pixel_tag.ConnectDirectory];
				for (int index = 0; index < bits_per_pixel_tag.ConnectDirectory; index++)
				{
					// The reader choice here is keyed on BookmarkLayout.previousManager (ViewForm)
					// rather than activeNode as in OrderStub.
					if (bits_per_pixel_tag.EditEditor == BookmarkLayout.previousManager)
						this.messageList[index] = outputInstance.ViewForm();
					else
						this.messageList[index] = outputInstance.ExitForm();
				}
			}
		}

		/// <summary>
		/// Fills nextOptions from the parentAddress tag with the same rules as AttachMenu. Leaving
		/// it null means no alpha handling anywhere below.
		/// </summary>
		internal void SelectToolbar()
		{
			if (this.containerMap.ContainsKey(MenuItemOptions.parentAddress))
			{
				var sample_format_tag = this.containerMap[MenuItemOptions.parentAddress];
				if (sample_format_tag.ConnectDirectory == 1)
				{
					this.nextOptions = new uint[1];
					this.nextOptions[0] = sample_format_tag.HidePane;
					return;
				}

				if (!this.FitsInStream(sample_format_tag.HidePane, 2L * sample_format_tag.ConnectDirectory))
					return;

				var position = outputInstance.HidePane.Seek(sample_format_tag.HidePane, SeekOrigin.Begin);
				this.nextOptions = new uint[sample_format_tag.ConnectDirectory];
				for (int index = 0; index < sample_format_tag.ConnectDirectory; index++)
				{
					if (sample_format_tag.EditEditor == BookmarkLayout.previousManager)
						this.nextOptions[index] = outputInstance.ViewForm();
					else
						this.nextOptions[index] = outputInstance.ExitForm();
				}
			}
		}

		/// <summary>
		/// Builds the image dictionary. It requires the keywordsToken tag and throws
		/// TiffDecodeException without it. Compression defaults to ComponentOptions.currentCancel
		/// and planar configuration to 1. It relies on strips, messageList, nextOptions and
		/// TestEditor already being loaded.
		/// </summary>
		internal Core.Cos.PdfCosStream DisposeActivity(bool currentCancel)
		{
			MenuAttribute photometric_tag = null; // The color space in which image data is represented (required).

			this.activeNode = ResourceConverter.currentCancel; /* white is zero */
			if (!this.containerMap.ContainsKey(MenuItemOptions.keywordsToken))
				throw new Imaging.Tiff.TiffDecodeException("Invalid TIFF frame, unknown colorspace.");

			photometric_tag = this.containerMap[MenuItemOptions.keywordsToken];
			// Raw tag value cast to the enum, so an unknown value passes through and later gets no
			// ColorSpace.
			this.activeNode = (ResourceConverter)photometric_tag.HidePane;

			this.previousManager = ComponentOptions.currentCancel; // uncompressed
			if (this.containerMap.ContainsKey(MenuItemOptions.containerMap))
			{
				MenuAttribute compression_tag = this.containerMap[MenuItemOptions.containerMap];
				this.previousManager = (ComponentOptions)compression_tag.HidePane;
			}

			// Default used when the uriCollection tag is absent.
			this.namesInstance = 1;
			if (this.containerMap.ContainsKey(MenuItemOptions.uriCollection))
			{
				MenuAttribute planar_configuration_tag = this.containerMap[MenuItemOptions.uriCollection];
				this.namesInstance = (int)planar_configuration_tag.HidePane;
			}

			// The dictionary, filters and soft mask come from CheckPlugin; only ColorSpace is
			// added afterwards.
			var image_dictionary = this.CheckPlugin(this.previousManager, this.namesInstance, this.activeNode, currentCancel);
			// Photometric values not listed here leave the dictionary without a ColorSpace entry.
			switch (this.activeNode)
			{
				case ResourceConverter.currentCancel: // WhiteIsZero
				case ResourceConverter.previousManager: // BlackIsZero
					image_dictionary[Core.PdfNames.ColorSpace] = Core.PdfNames.DeviceGray;
					break;

				case ResourceConverter.activeNode:
					image_dictionary[Core.PdfNames.ColorSpace] = Core.PdfNames.DeviceRGB;
					break;

				// Palette images become an Indexed space over DeviceRGB when EditOptions produced
				// a color map, and fall back to DeviceGray when it did not.
				case ResourceConverter.namesInstance:
					if (this.TestEditor != null)
					{
						var lookup_stream = new Core.Cos.PdfCosStream();
						lookup_stream[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
						// The lookup bytes go through PartitionContext.EditEditor, and the stream
						// is labelled FlateDecode.
						lookup_stream.InternalStream = PartitionContext.EditEditor(new MemoryStream(this.TestEditor));

						var index_array = new Core.Cos.PdfCosArray();
						index_array.Add(Core.PdfNames.Indexed);
						index_array.Add(Core.PdfNames.DeviceRGB);
						// The highest palette index: 768 bytes of color map give 768/3 - 1 = 255.
						index_array.Add(new Core.Cos.PdfCosNumber(TestEditor.Length / 3 - 1));
						index_array.Add(lookup_stream);

						image_dictionary[Core.PdfNames.ColorSpace] = index_array;
					}
					else
					{
						image_dictionary[Core.PdfNames.ColorSpace] = Core.PdfNames.DeviceGray;
					}
					break;

				case ResourceConverter.containerMap:
					image_dictionary[Core.PdfNames.ColorSpace] = Core.PdfNames.DeviceCMYK;
					break;
			}

			return image_dictionary;
		}

		/// <summary>
		/// The parameters shadow the fields: currentCancel is the compression, previousManager the
		/// planar configuration value, activeNode the photometric value, and namesInstance a flag
		/// for the deferred streams. Inside, this.currentCancel is still the mode flag.
		/// </summary>
		private Core.Cos.PdfCosStream CheckPlugin(ComponentOptions currentCancel, int previousManager, ResourceConverter activeNode, bool namesInstance)
		{
			Core.Cos.PdfCosStream image_dictionary = null;

			if (!this.currentCancel)
			{
				image_dictionary = new Core.Cos.PdfCosStream();
			}
			else
			{
				// In deferred mode the stream gets no data now; its childHandler event runs
				// Uncheck later against the same source stream.
				image_dictionary = new PartitionQueue(outputInstance.HidePane, this.nextOptions == null && namesInstance);
				(image_dictionary as PartitionQueue).childHandler += new AssemblyConverter(this.Uncheck);
			}

			// required dictionary arguments.
			image_dictionary[Core.PdfNames.Subtype] = Core.PdfNames.Image;
			// Missing width or height tags give -1 here rather than an exception.
			image_dictionary[Core.PdfNames.Width] = new Core.Cos.PdfCosNumber(this.AllocateConnection);
			image_dictionary[Core.PdfNames.Height] = new Core.Cos.PdfCosNumber(this.BuildDomain);
			if (this.messageList != null)
			{
				image_dictionary[Core.PdfNames.BitsPerComponent] = new Core.Cos.PdfCosNumber(this.messageList[0]);
			}
			else
			{
				// Without per-sample data, only these two compression values get an implied depth
				// of 1; any other compression throws.
				if (currentCancel == ComponentOptions.previousManager || currentCancel == ComponentOptions.namesInstance)
					image_dictionary[Core.PdfNames.BitsPerComponent] = new Core.Cos.PdfCosNumber(1);
				else
					throw new Imaging.Tiff.TiffDecodeException("BitsPerComponent cannot be determined for TIFF image.");
			}

			// The soft-mask buffer exists only when nextOptions is set, since only then do pixels
			// carry an alpha byte.
			var smask_stream = this.nextOptions != null ? new Core.PdfBlockStream() : null;
			this.hasTransparentAlpha = false;

			Core.PdfBlockStream image_stream = new Core.PdfBlockStream();
			switch (currentCancel)
			{
				case ComponentOptions.currentCancel: // uncompressed
					// The deferred mode skips all decoding; Uncheck supplies the bytes later, but
					// the Filter entry is still set below.
					if (!this.currentCancel)
					{
						if (this.nextOptions != null)
						{
							// With alpha, each strip is split into RGB and alpha by
							// DisableSolution; without it, the strips are simply concatenated.
							for (int index = 0; index < this.nodeCount.Count; index++)
								this.DisableSolution(new MemoryStream(this.nodeCount[index]), activeNode, smask_stream).WriteTo(image_stream);
						}
						else
						{
							for (int index = 0; index < this.nodeCount.Count; index++)
								image_stream.Write(this.nodeCount[index], 0, this.nodeCount[index].Length);
						}

						// Rewinds the collected data so EditEditor reads it from the start.
						image_stream.Position = 0;
						(image_dictionary as Core.Cos.PdfCosStream).InternalStream = PartitionContext.EditEditor(image_stream);
					}

					image_dictionary[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
					break;

				case ComponentOptions.childHandler:
				case ComponentOptions.nodeCount:
					if (!this.currentCancel)
					{
						for (int index = 0; index < this.nodeCount.Count; index++)
						{
							// Each strip is decoded separately by PartitionContext.ExitForm before
							// any alpha split.
							Core.PdfBlockStream ccitt_stream = PartitionContext.ExitForm(new MemoryStream(this.nodeCount[index]));
							if (this.nextOptions != null)
								ccitt_stream = this.DisableSolution(ccitt_stream, activeNode, smask_stream);

							ccitt_stream.WriteTo(image_stream);
						}

						image_stream.Position = 0;
						(image_dictionary as Core.Cos.PdfCosStream).InternalStream = PartitionContext.EditEditor(image_stream);
					}

					image_dictionary[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
					break;

				case ComponentOptions.outputInstance: // LZW

					image_dictionary[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
					if (!this.currentCancel)
					{
						var flate_decode_parms = new Core.Cos.PdfCosDictionary();
						// Colors is the number of samples per pixel and Columns the width, so
						// predictor 2 reverses differences between neighbouring pixels of the same
						// channel.
						flate_decode_parms[Core.PdfNames.Colors] = new Core.Cos.PdfCosNumber(this.messageList.Length);
						flate_decode_parms[Core.PdfNames.BitsPerComponent] = new Core.Cos.PdfCosNumber(this.messageList[0]);
						flate_decode_parms[Core.PdfNames.Columns] = image_dictionary[Core.PdfNames.Width];
						flate_decode_parms[Core.PdfNames.Predictor] = new Core.Cos.PdfCosNumber(2);

						var flate_encoder = new AssemblyHelper((Core.Cos.PdfCosDictionary)null);

						for (int index = 0; index < this.nodeCount.Count; index++)
						{
							// Resets the decoder before each strip so no state carries from one
							// strip into the next.
							flate_encoder.ConnectDirectory(null, false);
							Core.PdfBlockStream imageStream = flate_encoder.GenerateBookmark(new MemoryStream(this.nodeCount[index]));

							// The predictor parameters are applied only when the planar value
							// passed in equals 2.
							if (previousManager == 2)
							{
								var diffImageStream = new Core.PdfBlockStream();
								PartitionContext.HidePane(imageStream, flate_decode_parms, diffImageStream);
								imageStream = diffImageStream;
							}

							if (this.nextOptions != null)
								imageStream = this.DisableSolution(imageStream, activeNode, smask_stream);

							imageStream.WriteTo(image_stream);
						}
						image_stream.Position = 0;

						// One-bit images are re-encoded with CcittEncoder and labelled
						// CCITTFaxDecode; deeper images are stored through EditEditor with
						// FlateDecode.
						if (this.messageList[0] == 1)
						{
							var ccittEncoder = new Core.Filters.CcittEncoder(this.AllocateConnection, this.BuildDomain, image_stream);
							(image_dictionary as Core.Cos.PdfCosStream).InternalStream = ccittEncoder.Encode();

							var ccitt_decode_parms = new Core.Cos.PdfCosDictionary();
							ccitt_decode_parms[Core.PdfNames.Columns] = new Core.Cos.PdfCosNumber(this.AllocateConnection);
							ccitt_decode_parms[Core.PdfNames.K] = new Core.Cos.PdfCosNumber(-1);
							// BlackIs1 is false only for the ResourceConverter.currentCancel
							// photometric value.
							ccitt_decode_parms[Core.PdfNames.BlackIs1] = new Core.Cos.PdfCosBoolean(activeNode != ResourceConverter.currentCancel);

							image_dictionary[Core.PdfNames.Filter] = Core.PdfNames.CCITTFaxDecode;
							image_dictionary[Core.PdfNames.DecodeParms] = ccitt_decode_parms;
						}
						else
						{
							(image_dictionary as Core.Cos.PdfCosStream).InternalStream = PartitionContext.EditEditor(image_stream);
						}
					}
					break;

				case ComponentOptions.previousManager: // CCITT Group 4
				case ComponentOptions.activeNode: // CCITT Group 3 1-Dimensional Modified Huffman run length encoding
				case ComponentOptions.namesInstance: // CCITT Group 3 2-Dimensional Modified Huffman run length encoding
					{
						var decode_parms = new Core.Cos.PdfCosDictionary();
						decode_parms[Core.PdfNames.Columns] = new Core.Cos.PdfCosNumber(this.AllocateConnection);
						// The K value describes the source strips: 0 for
						// ComponentOptions.activeNode, 1 for previousManager, -1 for
						// namesInstance.
						int num = currentCancel == ComponentOptions.activeNode ? 0 : currentCancel == ComponentOptions.previousManager ? 1 : -1;
						decode_parms[Core.PdfNames.K] = new Core.Cos.PdfCosNumber(num);
						// These first parameters configure the StreamSet decoder built below; the
						// values written after the eager block describe the re-encoded output
						// instead.
						if (this.activeNode == ResourceConverter.currentCancel)
							decode_parms[Core.PdfNames.BlackIs1] = new Core.Cos.PdfCosBoolean(true);

						if (!this.currentCancel)
						{
							if (currentCancel == ComponentOptions.namesInstance)
							{
								// For this compression, FunctionContext decodes every strip in one
								// pass. The versionLength tag value is ORed into the option bits,
								// and the nextId tag overrides the default mode of 1.
								var encodeOption = 0;
								var uncompressedMode = 1;
								if (this.containerMap.ContainsKey(MenuItemOptions.versionLength))
									encodeOption |= (int)this.containerMap[MenuItemOptions.versionLength].HidePane;

								if (this.containerMap.ContainsKey(MenuItemOptions.nextId))
									uncompressedMode = (int)this.containerMap[MenuItemOptions.nextId].HidePane;

								var tiffReference = new FunctionContext(currentCancel, this.AllocateConnection, this.BuildDomain, encodeOption, this.nodeCount, uncompressedMode);
								image_stream = tiffReference.EditMenuItem();
							}
							else
							{
								// Rows is passed to the decoder only while decoding and is removed
								// before the dictionary is returned.
								if (this.containerMap.ContainsKey(MenuItemOptions.versionLength))
									decode_parms[Core.PdfNames.Rows] = new Core.Cos.PdfCosNumber(this.containerMap[MenuItemOptions.versionLength].HidePane);

								var ccittStream = new StreamSet(decode_parms);
								for (int index = 0; index < this.nodeCount.Count; index++)
								{
									var imageStream = new Core.PdfBlockStream();
									ccittStream.SortBuilder(new MemoryStream(this.nodeCount[index]), imageStream);
									imageStream.WriteTo(image_stream);

									// Called after each strip so decoder state does not cross
									// strip boundaries.
									ccittStream.OrderImage();
								}

								decode_parms[Core.PdfNames.Rows] = null;
							}

							image_stream.Position = 0;
							// The decoded bitmap for the whole image is re-encoded, so the final
							// K=-1 and BlackIs1=false match CcittEncoder output rather than the
							// source.
							var ccittEncoder = new Core.Filters.CcittEncoder(this.AllocateConnection, this.BuildDomain, image_stream);
							(image_dictionary as Core.Cos.PdfCosStream).InternalStream = ccittEncoder.Encode();
						}

						// Set in both modes; in deferred mode Uncheck also re-encodes with
						// CcittEncoder, so the same parameters apply.
						image_dictionary[Core.PdfNames.Filter] = Core.PdfNames.CCITTFaxDecode;
						decode_parms[Core.PdfNames.K] = new Core.Cos.PdfCosNumber(-1);
						decode_parms[Core.PdfNames.BlackIs1] = new Core.Cos.PdfCosBoolean(false);
						image_dictionary[Core.PdfNames.DecodeParms] = decode_parms;
					}
					break;

				// JPEG and keywordsToken compression get no Filter and no data from this method.
				case ComponentOptions.containerMap: // JPEG
				case ComponentOptions.keywordsToken:
					break;
			}

			// An alpha channel that was fully opaque is discarded by emptying the buffer, so no
			// SMask is attached.
			if (smask_stream != null && !this.hasTransparentAlpha)
				smask_stream.SetLength(0);

			// Evaluates as (buffer present and non-empty) or (deferred mode with alpha), because
			// && binds tighter than ||. In deferred mode the alpha values cannot be inspected yet,
			// so the mask is always attached.
			if (smask_stream != null && smask_stream.Length > 0 || this.currentCancel && this.nextOptions != null)
			{
				Core.Cos.PdfCosStream smask_dictionary = null;
				if (this.currentCancel)
				{
					// The deferred mask stream gets its bytes from GenerateTextFile, which
					// extracts the fourth byte of each pixel.
					var lazyLoadStream = new PartitionQueue(outputInstance.HidePane, namesInstance);
					lazyLoadStream.childHandler += new AssemblyConverter(this.GenerateTextFile);
					smask_dictionary = lazyLoadStream;
				}
				else
				{
					smask_dictionary = new Core.Cos.PdfCosStream();
				}

				smask_dictionary[Core.PdfNames.Width] = new Core.Cos.PdfCosNumber(this.AllocateConnection);
				smask_dictionary[Core.PdfNames.Height] = new Core.Cos.PdfCosNumber(this.BuildDomain);
				// The mask is always 8-bit DeviceGray with one byte per pixel.
				smask_dictionary[Core.PdfNames.BitsPerComponent] = new Core.Cos.PdfCosNumber(8);
				smask_dictionary[Core.PdfNames.Subtype] = Core.PdfNames.Image;
				smask_dictionary[Core.PdfNames.ColorSpace] = Core.PdfNames.DeviceGray;
				smask_dictionary[Core.PdfNames.Filter] = Core.PdfNames.FlateDecode;
				if (!this.currentCancel)
					smask_dictionary.InternalStream = PartitionContext.EditEditor(smask_stream);

				image_dictionary[Core.PdfNames.SMask] = smask_dictionary;
			}

			return image_dictionary;
		}

		/// <summary>
		/// Splits interleaved pixels row by row: the first three bytes of each pixel go to the
		/// result, and when a mask stream is given, the byte at offset 3 is written to it. Buffer
		/// sizes are set only for the RGB photometric value.
		/// </summary>
		private Core.PdfBlockStream DisableSolution(Stream currentCancel, ResourceConverter previousManager, Stream activeNode)
		{
			var resultStream = new Core.PdfBlockStream();

			int buffer_size = 0;
			int outputbuffer_size = 0;
			int num_pixels = this.AllocateConnection;
			bool hasTransparent = false;
			if (previousManager == ResourceConverter.activeNode)
			{
				// One row of input: samples per pixel times width, assuming one byte per sample.
				// With 4 samples and width 2 that is 8 bytes.
				buffer_size = this.messageList.Length * num_pixels;
				outputbuffer_size = 3 * num_pixels;
			}

			var buffer = new byte[buffer_size];
			var outputBuffer = new byte[outputbuffer_size];
			while (currentCancel.Read(buffer, 0, buffer.Length) > 0)
			{
				for (int pixelIndex = 0; pixelIndex < num_pixels; pixelIndex++)
					Array.Copy(buffer, pixelIndex * this.messageList.Length, outputBuffer, 3 * pixelIndex, 3);

				if (activeNode != null)
				{
					for (int pixelIndex = 0; pixelIndex < num_pixels; pixelIndex++)
					{
						// The alpha offset is fixed at 3, so four samples per pixel are expected
						// whenever a mask stream is passed.
						activeNode.WriteByte(buffer[4 * pixelIndex + 3]);

						if (buffer[4 * pixelIndex + 3] != byte.MaxValue)
							hasTransparent = true;
					}
				}

				resultStream.Write(outputBuffer, 0, outputBuffer.Length);
			}

			// Only raises the shared flag, never clears it, so one translucent strip keeps the
			// mask for the whole image.
			if (hasTransparent)
				this.hasTransparentAlpha = true;

			return resultStream;
		}

		/// <summary>
		/// Deferred image writer. It re-reads each strip from the given stream, converts it
		/// according to the stored compression, and sends the bytes to the sink's ResolveProcess
		/// with the ConnectDirectory target. The long argument is passed on to the sink's start
		/// call.
		/// </summary>
		private void Uncheck(Stream currentCancel, SolutionConverter previousManager, long activeNode)
		{
			// Rebuilds the offset and byte-count arrays; without them nothing is written.
			this.ClearBitmap();

			if (this.keywordsToken == null)
				return;

			// Fixed-size working buffers; each chunk of compressed output must fit in
			// compressedBuffer, because memStream wraps that array at a fixed size.
			var inputBuffer = new byte[1048576];
			var outputBuffer = new byte[1048576];

			var compressedBuffer = new byte[5242880];

			var memStream = new MemoryStream(compressedBuffer);
			// Every branch except CCITT funnels its output through this compressor: rewind
			// memStream, compress a chunk, then forward compressedBuffer up to memStream.Position.
			var lzwCompress = new XmlFile(memStream, ControlContext.currentCancel, TemplateDesigner.nodeCount);

			int inputCount = 0;
			int outputCount = 0;
			switch (this.previousManager)
			{
				case ComponentOptions.currentCancel: // uncompressed
					// Opens the sink's output before the first chunk; the
					// ReduceReference/EnableOutline flush and EditOptions after the loop close it.
					previousManager.ResolveProcess.ClearBitmap((int)activeNode, 0);
					for (int index = 0; index < this.keywordsToken.Length; index++)
					{
						var position = currentCancel.Seek(this.keywordsToken[index], SeekOrigin.Begin);
						// ReferenceDictionary limits reads to this strip's byte count starting at
						// the seek position.
						var dataStream = new ReferenceDictionary(currentCancel, this.childHandler[index]);
						inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						while (inputCount > 0)
						{
							if (this.nextOptions != null)
							{
								outputCount = 0;
								// Drops every fourth byte (RGBA to RGB), which assumes inputCount
								// is a multiple of 4.
								for (var sampleIndex = 0; sampleIndex < inputCount; sampleIndex += 4)
								{
									outputBuffer[outputCount++] = inputBuffer[sampleIndex + 0];
									outputBuffer[outputCount++] = inputBuffer[sampleIndex + 1];
									outputBuffer[outputCount++] = inputBuffer[sampleIndex + 2];
								}

								memStream.Position = 0;
								lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}
							else
							{
								memStream.Position = 0;
								lzwCompress.GenerateBookmark(inputBuffer, 0, inputCount);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}

							inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						}
					}

					// Flushes whatever the compressor still holds, forwards it, and then finalizes
					// the sink.
					memStream.Position = 0;
					lzwCompress.ReduceReference();
					lzwCompress.EnableOutline();
					previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
					previousManager.ResolveProcess.EditOptions(previousManager.ConnectDirectory);
					break;

				case ComponentOptions.childHandler:
				case ComponentOptions.nodeCount:
					byte[] strip = null;
					long strip_length = 0;
					var strip_stream = new Core.PdfMemoryStream(8388608);
					// A second XmlFile decodes each strip into strip_stream before the RGB split
					// and compression; strip_stream.Position marks how many bytes it produced.
					var tiff_G3Encoder = new XmlFile(strip_stream, ControlContext.previousManager, TemplateDesigner.nodeCount);

					previousManager.ResolveProcess.ClearBitmap((int)activeNode, 0);
					for (int index = 0; index < this.keywordsToken.Length; index++)
					{
						var position = currentCancel.Seek(this.keywordsToken[index], SeekOrigin.Begin);
						var dataStream = new ReferenceDictionary(currentCancel, this.childHandler[index]);
						inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						while (inputCount > 0)
						{
							strip_stream.Position = 0;
							tiff_G3Encoder.GenerateBookmark(inputBuffer, 0, inputCount);

							strip = strip_stream.Buffer;
							strip_length = strip_stream.Position;

							if (this.nextOptions != null)
							{
								outputCount = 0;
								// The bounds checks let a decoded chunk whose length is not a
								// multiple of 4 end in a partial pixel without reading past
								// strip_length.
								for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex += 4)
								{
									outputBuffer[outputCount++] = strip[sampleIndex + 0];
									if (sampleIndex + 1 < strip_length)
										outputBuffer[outputCount++] = strip[sampleIndex + 1];
									if (sampleIndex + 2 < strip_length)
										outputBuffer[outputCount++] = strip[sampleIndex + 2];
								}

								memStream.Position = 0;
								lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}
							else
							{
								memStream.Position = 0;
								lzwCompress.GenerateBookmark(strip, 0, (int)strip_length);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}

							inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						}

						// Flushes the strip decoder at the end of each strip and handles its
						// remaining output the same way as the chunks above.
						strip_stream.Position = 0;
						tiff_G3Encoder.ReduceReference();
						tiff_G3Encoder.EnableOutline();
						strip = strip_stream.Buffer;
						strip_length = strip_stream.Position;

						if (strip_length > 0)
						{
							if (this.nextOptions != null)
							{
								outputCount = 0;
								for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex += 4)
								{
									outputBuffer[outputCount++] = strip[sampleIndex + 0];
									if (sampleIndex + 1 < strip_length)
										outputBuffer[outputCount++] = strip[sampleIndex + 1];
									if (sampleIndex + 2 < strip_length)
										outputBuffer[outputCount++] = strip[sampleIndex + 2];
								}

								memStream.Position = 0;
								lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}
							else
							{
								memStream.Position = 0;
								lzwCompress.GenerateBookmark(strip, 0, (int)strip_length);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}
						}
					}

					memStream.Position = 0;
					lzwCompress.ReduceReference();
					lzwCompress.EnableOutline();
					previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
					previousManager.ResolveProcess.EditOptions(previousManager.ConnectDirectory);
					break;

				case ComponentOptions.outputInstance: // LZW
					// compressInput wraps inputBuffer, so each decode call sees the bytes
					// dataStream just read into that array.
					var compressInput = new MemoryStream(inputBuffer);
					var tempCompressedBuffer = new Core.PdfMemoryStream(8388608);

					var tiffEncoder = new AssemblyHelper((Core.Cos.PdfCosDictionary)null, true);

					int[] accumulator = new int[4] { 0, 0, 0, 0 };
					int index_ = 0;
					int index_t = 0;
					int channels_ = 0;
					// Channel count for undoing differences: 3 for RGB, 4 for CMYK, plus one when
					// an alpha byte is present.
					switch (this.activeNode)
					{
						case ResourceConverter.activeNode:
							channels_ = 3;
							break;

						case ResourceConverter.containerMap:
							channels_ = 4;
							break;
					}

					if (this.nextOptions != null)
						channels_++; // add the alpha channel.

					int banded_ = this.AllocateConnection;

					previousManager.ResolveProcess.ClearBitmap((int)activeNode, 0);
					for (int bandIndex = 0; bandIndex < this.keywordsToken.Length; bandIndex++)
					{
						// Each strip starts with cleared accumulators and a reset decoder, because
						// differencing and compression state do not span strips.
						accumulator[0] = accumulator[1] = accumulator[2] = accumulator[3] = index_ = index_t = 0;

						tiffEncoder.ConnectDirectory(null, true);
						tiffEncoder.ChangeVector();

						var position = currentCancel.Seek(this.keywordsToken[bandIndex], SeekOrigin.Begin);
						var dataStream = new ReferenceDictionary(currentCancel, this.childHandler[bandIndex]);
						inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						while (inputCount > 0)
						{
							compressInput.Position = 0;
							tempCompressedBuffer.Position = 0;
							tiffEncoder.ResolveProcess();
							tiffEncoder.GenerateBookmark(compressInput, tempCompressedBuffer);

							strip = tempCompressedBuffer.Buffer;
							strip_length = tempCompressedBuffer.Position;

							// Undoes horizontal differencing by adding the previous value of the
							// same channel, mod 256. With 3 channels, bytes 10,20,30,5,5,5 become
							// 10,20,30,15,25,35. Accumulators reset after width*channels bytes, at
							// each row end.
							if (this.namesInstance == 2)
							{
								// horizontal difference decoding
								for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex++)
								{
									index_t = sampleIndex % channels_;
									strip[sampleIndex] = (byte)((strip[sampleIndex] + accumulator[index_t]) % 256);
									accumulator[index_t] = strip[sampleIndex];
									index_++;
									index_ %= banded_ * channels_;
									if (index_ == 0) // clear accumulator every scanline
										accumulator[0] = accumulator[1] = accumulator[2] = accumulator[3] = index_ = index_t = 0;
								}
							}

							if (this.nextOptions != null)
							{
								outputCount = 0;
								for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex += 4)
								{
									outputBuffer[outputCount++] = strip[sampleIndex + 0];
									if (sampleIndex + 1 < strip_length)
										outputBuffer[outputCount++] = strip[sampleIndex + 1];
									if (sampleIndex + 2 < strip_length)
										outputBuffer[outputCount++] = strip[sampleIndex + 2];
								}

								memStream.Position = 0;
								lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}
							else
							{
								memStream.Position = 0;
								lzwCompress.GenerateBookmark(strip, 0, (int)strip_length);
								previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
							}

							inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						}
					}

					memStream.Position = 0;
					lzwCompress.ReduceReference();
					lzwCompress.EnableOutline();
					previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
					previousManager.ResolveProcess.EditOptions(previousManager.ConnectDirectory);
					break;

				case ComponentOptions.previousManager: // CCITT Group 4
				case ComponentOptions.activeNode: // CCITT Group 3 1-Dimensional Modified Huffman run length encoding
				case ComponentOptions.namesInstance: // CCITT Group 3 2-Dimensional Modified Huffman run length encoding
					var usedDecodeParms = new Core.Cos.PdfCosDictionary();
					usedDecodeParms[Core.PdfNames.Columns] = new Core.Cos.PdfCosNumber(this.AllocateConnection);
					// Same K mapping as CheckPlugin, used to decode the source strips.
					int num = this.previousManager == ComponentOptions.previousManager ? 1 : this.previousManager == ComponentOptions.activeNode ? 0 : -1;
					usedDecodeParms[Core.PdfNames.K] = new Core.Cos.PdfCosNumber(num);
					if (this.activeNode == ResourceConverter.currentCancel)
						usedDecodeParms[Core.PdfNames.BlackIs1] = new Core.Cos.PdfCosBoolean(true);

					var listStream = new Core.PdfBlockStream();
					var stripStream = new Core.PdfBlockStream();

					var ccittStream = new StreamSet(usedDecodeParms);

					// Each strip is decoded by StreamSet into stripStream and appended to
					// listStream.
					for (int index = 0; index < this.keywordsToken.Length; index++)
					{
						var position = currentCancel.Seek(this.keywordsToken[index], SeekOrigin.Begin);
						var dataStream = new ReferenceDictionary(currentCancel, this.childHandler[index]);
						listStream.SetLength(0, false);
						ccittStream.SortBuilder(dataStream, stripStream);
						stripStream.WriteTo(listStream);
					}
					listStream.Position = 0;
					// The decoded bitmap is re-encoded as a whole with the full image width and
					// height.
					var ccittEncoder = new Core.Filters.CcittEncoder(this.AllocateConnection, this.BuildDomain, listStream);
					listStream = (Core.PdfBlockStream)ccittEncoder.Encode();

					// Unlike the other branches, the encoded stream goes through the sink's
					// TestAddin in one call and is then written directly to ConnectDirectory.
					listStream = (Core.PdfBlockStream)previousManager.ResolveProcess.TestAddin(listStream, (int)activeNode, 0);

					listStream.WriteTo(previousManager.ConnectDirectory);
					break;

				case ComponentOptions.containerMap: // JPEG
				case ComponentOptions.keywordsToken:
					break;
			}
		}

		/// <summary>
		/// Deferred soft-mask writer. It follows Uncheck but keeps only the byte at offset 3 of
		/// each 4-byte pixel. It has no case for CCITT or JPEG compression, so nothing is written
		/// for them.
		/// </summary>
		private void GenerateTextFile(Stream currentCancel, SolutionConverter previousManager, long activeNode)
		{
			// Reuses the offset arrays if Uncheck already built them, and rebuilds them only when
			// missing.
			if (this.keywordsToken == null)
				this.ClearBitmap();

			if (this.keywordsToken == null)
				return;

			var inputBuffer = new byte[1048576];
			var outputBuffer = new byte[1048576];
			int outputCount = 0;
			var compressedBuffer = new byte[5242880];

			var memStream = new MemoryStream(compressedBuffer);
			var lzwCompress = new XmlFile(memStream, ControlContext.currentCancel, TemplateDesigner.nodeCount);

			int inputCount = 0;
			switch (this.previousManager)
			{
				case ComponentOptions.currentCancel: // uncompressed
					previousManager.ResolveProcess.ClearBitmap((int)activeNode, 0);
					for (int index = 0; index < this.keywordsToken.Length; index++)
					{
						var position = currentCancel.Seek(this.keywordsToken[index], SeekOrigin.Begin);
						var dataStream = new ReferenceDictionary(currentCancel, this.childHandler[index]);
						inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						while (inputCount > 0)
						{
							outputCount = 0;
							// Takes one alpha byte per 4 input bytes: 8 input bytes give 2 mask
							// bytes.
							for (var sampleIndex = 0; sampleIndex < inputCount; sampleIndex += 4)
								outputBuffer[outputCount++] = inputBuffer[sampleIndex + 3];

							memStream.Position = 0;
							lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
							previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);

							inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						}
					}

					memStream.Position = 0;
					lzwCompress.ReduceReference();
					lzwCompress.EnableOutline();
					previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
					previousManager.ResolveProcess.EditOptions(previousManager.ConnectDirectory);
					break;

				case ComponentOptions.childHandler:
				case ComponentOptions.nodeCount:
					byte[] strip = null;
					long strip_length = 0;
					var strip_stream = new Core.PdfMemoryStream(8388608);
					var tiff_G3Encoder = new XmlFile(strip_stream, ControlContext.previousManager, TemplateDesigner.nodeCount);

					previousManager.ResolveProcess.ClearBitmap((int)activeNode, 0);
					for (int index = 0; index < this.keywordsToken.Length; index++)
					{
						var position = currentCancel.Seek(this.keywordsToken[index], SeekOrigin.Begin);
						var dataStream = new ReferenceDictionary(currentCancel, this.childHandler[index]);
						inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						while (inputCount > 0)
						{
							strip_stream.Position = 0;
							tiff_G3Encoder.GenerateBookmark(inputBuffer, 0, inputCount);

							strip = strip_stream.Buffer;
							strip_length = strip_stream.Position;

							outputCount = 0;
							// A trailing partial pixel without a fourth byte contributes nothing
							// to the mask.
							for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex += 4)
							{
								if (sampleIndex + 3 < strip_length)
									outputBuffer[outputCount++] = strip[sampleIndex + 3];
							}

							memStream.Position = 0;
							lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
							previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);

							inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						}

						strip_stream.Position = 0;
						tiff_G3Encoder.ReduceReference();
						tiff_G3Encoder.EnableOutline();
						strip = strip_stream.Buffer;
						strip_length = strip_stream.Position;

						if (strip_length > 0)
						{
							outputCount = 0;
							for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex += 4)
							{
								if (sampleIndex + 3 < strip_length)
									outputBuffer[outputCount++] = strip[sampleIndex + 3];
							}

							memStream.Position = 0;
							lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
							previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
						}
					}

					memStream.Position = 0;
					lzwCompress.ReduceReference();
					lzwCompress.EnableOutline();
					previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
					previousManager.ResolveProcess.EditOptions(previousManager.ConnectDirectory);
					break;

				case ComponentOptions.outputInstance: // LZW
					var compressInput = new MemoryStream(inputBuffer);
					var tempCompressedBuffer = new Core.PdfMemoryStream(8388608);

					var tiffEncoder = new AssemblyHelper((Core.Cos.PdfCosDictionary)null, true);

					int[] accumulator = new int[4] { 0, 0, 0, 0 };
					int index_ = 0;
					int index_t = 0;
					// Starts at 3 channels regardless of photometric; the alpha byte makes it 4
					// when nextOptions is set.
					int channels_ = 3;
					if (this.nextOptions != null)
						channels_++; // add the alpha channel.

					int banded_ = this.AllocateConnection;

					previousManager.ResolveProcess.ClearBitmap((int)activeNode, 0);
					for (int bandIndex = 0; bandIndex < this.keywordsToken.Length; bandIndex++)
					{
						accumulator[0] = accumulator[1] = accumulator[2] = accumulator[3] = index_ = index_t = 0;

						tiffEncoder.ConnectDirectory(null, true);
						tiffEncoder.ChangeVector();

						var position = currentCancel.Seek(this.keywordsToken[bandIndex], SeekOrigin.Begin);
						var dataStream = new ReferenceDictionary(currentCancel, this.childHandler[bandIndex]);
						inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						while (inputCount > 0)
						{
							compressInput.Position = 0;
							tempCompressedBuffer.Position = 0;
							tiffEncoder.GenerateBookmark(compressInput, tempCompressedBuffer);

							strip = tempCompressedBuffer.Buffer;
							strip_length = tempCompressedBuffer.Position;

							if (this.namesInstance == 2)
							{
								// horizontal difference decoding
								for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex++)
								{
									index_t = sampleIndex % channels_;
									strip[sampleIndex] = (byte)((strip[sampleIndex] + accumulator[index_t]) % 256);
									accumulator[index_t] = strip[sampleIndex];
									index_++;
									// Row length in bytes is width times channels; the
									// accumulators reset when index_ wraps to 0.
									index_ %= banded_ * channels_;
									if (index_ == 0) // clear accumulator every scanline
										accumulator[0] = accumulator[1] = accumulator[2] = accumulator[3] = index_ = index_t = 0;
								}
							}

							outputCount = 0;
							for (var sampleIndex = 0; sampleIndex < strip_length; sampleIndex += 4)
							{
								if (sampleIndex + 3 < strip_length)
									outputBuffer[outputCount++] = strip[sampleIndex + 3];
							}

							memStream.Position = 0;
							lzwCompress.GenerateBookmark(outputBuffer, 0, outputCount);
							previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);

							inputCount = dataStream.Read(inputBuffer, 0, inputBuffer.Length);
						}
					}

					memStream.Position = 0;
					lzwCompress.ReduceReference();
					lzwCompress.EnableOutline();
					previousManager.ResolveProcess.ResolveMethod(compressedBuffer, 0, (int)memStream.Position, previousManager.ConnectDirectory);
					previousManager.ResolveProcess.EditOptions(previousManager.ConnectDirectory);
					break;
			}
		}
	}
}
