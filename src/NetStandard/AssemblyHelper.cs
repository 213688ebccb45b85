/*
 * Decodes two kinds of compressed data into plain bytes. AssemblyHelper runs an LZW decoder. It
 * keeps its string table, stop flag and output scratch buffer in an ActionInvoker, and it copies
 * that object's starting values into its own working fields before each run. ComponentStack builds
 * a wavelet codestream decoding chain from the input stream: header reader, bit stream reader,
 * entropy decoder, ROI de-scaler, dequantizer, inverse wavelet transform and optional colour-space
 * stages. It then either reports the image size or walks every tile, writing one byte per
 * component per pixel into a row-major output buffer.
 */
using System;
using System.IO;
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// LZW decoder. The table, flags and scratch buffer live in the ActionInvoker held in state, so
    /// ConnectDirectory must run before any decoding; both constructors do this.
    /// </summary>
    internal class AssemblyHelper
    {
        /// <summary>
        /// Holds the string table and starting values, and survives repeated ConnectDirectory calls
        /// so the table arrays are allocated once.
        /// </summary>
        private ActionInvoker state;
        private Mivoza.Pdf.Core.BitStreamReader bitReader;
        /// <summary>
        /// Bit width used at the start and after every clear code (256); SortOutline can change it.
        /// </summary>
        private int initialCodeLength = 9;
        /// <summary>
        /// Working code width for the current run, copied from state by ChangeVector and grown
        /// inside the decode loop.
        /// </summary>
        private int codeLength;
        private int code;
        /// <summary>
        /// Previous code, or -1 right after a clear; a new table entry is added only when this is
        /// not -1.
        /// </summary>
        private int oldCode;
        /// <summary>
        /// Next free table slot; entries 0 to 255 are single bytes, 256 is clear and 257 is end of
        /// data, so allocation starts at 258.
        /// </summary>
        private int nextCode;
        private int sequenceLength;
        internal AssemblyHelper(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters)
            : this(parameters, false)
        {
        }

        /// <summary>
        /// Passing true selects ViewFactory instead of the default BitStreamReader as the bit
        /// source.
        /// </summary>
        internal AssemblyHelper(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters, bool alternateReader)
        {
            ConnectDirectory(parameters, alternateReader);
        }

        /// <summary>
        /// Changing this updates both the reset width and the starting width kept in state, but not
        /// codeLength; a run picks the new value up on its next ChangeVector or clear code.
        /// </summary>
        internal int SortOutline
        {
            get
            {
                return initialCodeLength;
            }
            set
            {
                initialCodeLength = value;
                state.GenerateBookmark = initialCodeLength;
            }
        }

        /// <summary>
        /// Resets the decoder to its initial table and flags; it can be called again to reuse the
        /// instance for another stream.
        /// </summary>
        internal void ConnectDirectory(Mivoza.Pdf.Core.Cos.PdfCosDictionary parameters, bool alternateReader)
        {
            if (state == null)
                state = new ActionInvoker();

            state.ResolveProcess = false;
            // Reads the PDF LZW EarlyChange parameter, falling back to 1 when there is no
            // dictionary. The value is later subtracted in the width-growth test, so 1 widens
            // codes one entry sooner than 0.
            state.ChangeVector = parameters != null ? parameters.GetKeyValueAsInt("/EarlyChange", 1) : 1;
            int i;

            // Seeds the 256 single-byte entries: the first and last byte are both the code's own
            // value, the length is 1 and there is no prefix (-1).
            for (i = 0; i < 256; i++)
            {
                state.TestEditor[i].EditEditor = (byte)i;
                state.TestEditor[i].HidePane = (byte)i;
                state.TestEditor[i].ExitForm = 1;
                state.TestEditor[i].SplitControl = -1;
            }
            // Blanks the remaining slots so that walking a chain ends at a -1 prefix.
            for (int j = 256; j < state.TestEditor.Length; j++)
            {
                state.TestEditor[j].EditEditor = 0;
                state.TestEditor[j].HidePane = 0;
                state.TestEditor[j].ExitForm = 0;
                state.TestEditor[j].SplitControl = -1;
            }

            state.GenerateBookmark = initialCodeLength;
            state.ReduceReference = -1;
            // Clear (256) and end (257) take the two slots after the byte codes.
            state.UnregisterServer = 258; // first free table entry
            // -1 makes the first code of a run behave like the first code after a clear.
            state.EnableOutline = -1;

            if (alternateReader)
            {
                bitReader = new ViewFactory();
            }
            else
            {
                bitReader = new Mivoza.Pdf.Core.BitStreamReader();
            }
        }

        /// <summary>
        /// Clears the stop flag. After an end-of-data code, a decode on the same instance stops at
        /// once until this or ConnectDirectory runs, because ChangeVector does not reset the flag.
        /// </summary>
        internal void ResolveProcess()
        {
            state.ResolveProcess = false;
        }

        /// <summary>
        /// Copies the starting width, codes and next slot from state into the working fields. The
        /// two-argument GenerateBookmark does not call this, so a direct caller must do so first;
        /// otherwise codeLength is still 0 on a fresh instance.
        /// </summary>
        internal void ChangeVector()
        {
            codeLength = state.GenerateBookmark;
            code = state.ReduceReference;
            oldCode = state.EnableOutline;
            nextCode = state.UnregisterServer;
            sequenceLength = 0;
        }

        /// <summary>
        /// Decodes the whole input into a new in-memory block stream and rewinds it so the caller
        /// reads from the first decoded byte.
        /// </summary>
        internal Mivoza.Pdf.Core.PdfBlockStream GenerateBookmark(System.IO.Stream input)
        {
            ChangeVector();
            Mivoza.Pdf.Core.PdfBlockStream bitmap = new Mivoza.Pdf.Core.PdfBlockStream();
            GenerateBookmark(input, (System.IO.Stream)bitmap); 
            bitmap.Position = 0;
            return bitmap;
        }

        /***************************
        * 
        * Main LZW decoding loop: reads variable length codes from the
        * input stream, rebuilds the string table and writes the decoded
        * bytes to the output stream.
        * 
        ***************************/
        internal void GenerateBookmark(System.IO.Stream input, System.IO.Stream output)
        {
            // Hands the input stream to the bit reader. Each loop pass reads one code, handles
            // clear or end, adds a table entry from the previous code, then writes out the bytes
            // of the current code.
            bitReader.ViewForm(input);

            while (true)
            {
                // The stop flag set by an earlier end-of-data code makes the loop exit before
                // reading anything.
                if (state.ResolveProcess)
                {
                    break;
                }

                code = bitReader.ReadBits(codeLength);
                // A -1 from the reader ends the loop without setting the stop flag.
                if (code == -1)
                {
                    // no more codes
                    break;
                }

                // Reading Length and Position needs a seekable stream. When the input is fully
                // consumed and the reader reports no buffered bits, the run stops without writing
                // the code just read.
                if (input.Length == input.Position)
                {
                    if (bitReader.NoMoreData)
                    {
                        state.ResolveProcess = true;
                        return;
                    }
                }
                if (code == 257)
                {    /* End of data */
                    state.ResolveProcess = true;
                    return;
                }

                // Clear resets the width and next slot. Old entries stay in the array and are
                // overwritten as slots are reused.
                if (code == 256)
                {   /* Clear table */
                    codeLength = initialCodeLength;
                    nextCode = 258;
                    oldCode = -1;
                }
                else
                {
                    // A code beyond the next slot, or a multi-byte code straight after a clear,
                    // cannot be decoded; the loop ends silently and leaves the stop flag false.
                    if (code > nextCode || (oldCode == -1 && code > 255))
                    {
                        break;
                    }

                    if (oldCode == -1) {  /* First code after a clear */
                        oldCode = code;
                    }
                    else 
                    {
                        // Stops once the next slot would fall outside the 8192-entry table.
                        if (nextCode >= state.TestEditor.Length)
                        {
                            break;
                        }
                        
                        // The new entry is the previous code's string plus one byte. For example,
                        // oldCode 65 then code 66 gives entry 258 with prefix 65, first byte 65,
                        // length 2, and last byte 66 from code 66's first byte.
                        state.TestEditor[nextCode].SplitControl = oldCode;
                        state.TestEditor[nextCode].HidePane = state.TestEditor[oldCode].HidePane;
                        state.TestEditor[nextCode].ExitForm = (ushort)(state.TestEditor[oldCode].ExitForm + 1);

                        if (code < nextCode)
                        {
                            state.TestEditor[nextCode].EditEditor = state.TestEditor[code].HidePane;
                        }
                        else
                        {
                            // When code equals the slot being built, its first byte is the one
                            // just copied from oldCode. For example, entry 258 = 65,66 followed by
                            // code 259 yields 65,66,65.
                            if (code == nextCode)
                            {
                                state.TestEditor[nextCode].EditEditor = state.TestEditor[nextCode].HidePane;
                            }
                        }
                        nextCode += 1;

                        // Widens codes when the next slot passes (1 << width) - EarlyChange - 1.
                        // At width 9 with EarlyChange 1 the limit is 510, so reaching slot 511
                        // switches to 10 bits; with EarlyChange 0 the switch happens at slot 512.
                        if (nextCode > (1 << codeLength) - state.ChangeVector - 1)
                        {
                            codeLength += 1;
                            // Width never grows past 12 bits, so later codes stay 12 bits wide
                            // until a clear.
                            if (codeLength > 12)  // 12 = maximum code length
                            { 
                                codeLength = 12;
                            }
                        }
                        oldCode = code;
                    }

                    int stack;
                    if (code > 255)
                    {  /* Table entry: walk the chain back to its first byte */
                        // Fills the scratch buffer from the end backwards, taking each entry's
                        // last byte and following its prefix. For entry 258 = 65,66: position 1
                        // gets 66 and the walk moves to 65, then position 0 gets 65 and the prefix
                        // -1 ends it.
                        sequenceLength = state.TestEditor[code].ExitForm;
                        state.AllocateDomain = 0;
                        state.AllocateConnection = sequenceLength;
                        stack = state.AllocateConnection;
                        do
                        {
                            state.ChangeOutline[--stack] = state.TestEditor[code].EditEditor;
                            code = state.TestEditor[code].SplitControl;
                        } while (code >= 0 && stack > 0);
                    }
                    else
                    {   /* Single byte code */
                        // A byte code needs no walk; its value is the single output byte.
                        state.ChangeOutline[0] = (byte)code;
                        state.AllocateDomain = 0;
                        state.AllocateConnection = 1;
                    }
                    /* Buffer in correct order */
                    while (state.AllocateDomain < state.AllocateConnection)
                    {
                        // Writes the buffer front to back, so bytes leave in stream order.
                        output.WriteByte(state.ChangeOutline[state.AllocateDomain++]);
                    }
                }
            }      
        }
    }

    /// <summary>
    /// Shared LZW state: an 8192-entry string table, a 4097-byte scratch buffer with read position
    /// and length, the stop flag, EarlyChange, and the starting width, codes and next slot that
    /// AssemblyHelper copies at the start of each run.
    /// </summary>
    internal class ActionInvoker
    {
        private bool stopped;
        private int earlyChange;
        private int codeLength;
        private int code;
        private int oldCode;
        private int nextCode;
        private DomainSet[] table;
        private byte[] outputBuffer;
        private int bufferPosition;
        private int bufferLength;
        internal ActionInvoker()
        {
            // Every slot is filled with an object up front, so callers can set fields on any entry
            // without checking for null.
            table = new DomainSet[8192];
            for (int i = 0; i < table.Length; i++) 
                table[i] = new DomainSet();

            // Holds the bytes of one decoded code while they are reordered; AssemblyHelper sizes
            // each chain from the entry's stored length.
            outputBuffer = new byte[4097];
        }

        internal bool ResolveProcess
        {
            get
            {
                return stopped;
            }
            set
            {
                stopped = value;
            }
        }

        internal int ChangeVector
        {
            get
            {
                return earlyChange;
            }
            set
            {
                earlyChange = value;
            }
        }

        internal int GenerateBookmark
        {
            get
            {
                return codeLength;
            }
            set
            {
                codeLength = value;
            }
        }

        internal int ReduceReference
        { 
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        internal int EnableOutline
        {
            get
            {
                return oldCode;
            }
            set
            {
                oldCode = value;
            }
        }

        internal int UnregisterServer
        {
            get
            {
                return nextCode;
            }
            set
            {
                nextCode = value;
            }
        }

        internal DomainSet[] TestEditor
        {
            get
            {
                return table;
            }
        }

        internal byte[] ChangeOutline
        {
            get
            {
                return outputBuffer;
            }
        }

        /// <summary>
        /// Read index into the scratch buffer; the write loop advances it until it reaches
        /// AllocateConnection.
        /// </summary>
        internal int AllocateDomain
        {
            get
            {
                return bufferPosition;
            }
            set
            {
                bufferPosition = value;
            }
        }

        internal int AllocateConnection
        {
            get
            {
                return bufferLength;
            }
            set
            {
                bufferLength = value;
            }
        }
    }

    /// <summary>
    /// Runs the wavelet image decoding chain. ViewForm builds the chain only to report width,
    /// height and component count, while SplitControl also reads every tile line by line into a
    /// byte buffer. Both begin by recording startTime; only SplitControl sets endTime, which
    /// DeletePage subtracts.
    /// </summary>
    internal class ComponentStack
    {
        /// <summary>
        /// Both times start at 100 ticks, so DeletePage returns zero before any SplitControl run.
        /// </summary>
        private DateTime startTime = new DateTime(100);
        private DateTime endTime = new DateTime(100);
        public ComponentStack()
        {
        }

        internal TimeSpan DeletePage
        {
            get
            {
                return endTime - startTime;
            }
        }

        /// <summary>
        /// Sets the out values from the final image stage; bytesPerPixel is the component count,
        /// matching SplitControl's one byte per component.
        /// </summary>
        internal void ViewForm(System.IO.Stream input, out int width, out int height, out int bytesPerPixel)
        {
            startTime = DateTime.Now;
            EmulatorContext j2kSettingsFile = new FunctionSettings(input);
            // Each call gets a fresh copy of the defaults from ExitForm, so settings never carry
            // over between decodes.
            DriveCollection defaultConfig = new DriveCollection(ExitForm());
            DiskSet paramReader = new DiskSet(j2kSettingsFile);
            // When the parameter reader's currentCancel flag is set after HidePane, the settings
            // stream is handed paramReader.ExitForm and the colour-space stages below become
            // possible.
            paramReader.HidePane();
            if (paramReader.currentCancel)
            {
                j2kSettingsFile.RemoveIcon(paramReader.ExitForm);
            }

            CommandOptions errorOutput = new CommandOptions();

            // Get main image data
            QueueLoader headerReader;
            // Each chain stage below is built inside its own try, so a failure is re-thrown with a
            // message naming the stage and the original exception as inner exception.
            try
            {
                headerReader = new QueueLoader(j2kSettingsFile, defaultConfig, errorOutput);
            }
            catch (EndOfStreamException e)
            {
                throw new System.Exception("Codestream too short or bad header, unable to decode.", e);
            }
            int components = headerReader.EditMenuItem; // Number of components

            DockingPaneProvider pl2 = headerReader.SortBuilder;

            // Per-component bit depths are passed to the dequantizer and to the image wrapper.
            int[] bitDepth = new int[components]; // Bits per pixel of the components
            int v;
            for (v = 0; v < components; v++)
            {
                bitDepth[v] = headerReader.ViewBookmark(v);
            }

            DockingPaneContext decoder;
            try
            {
                decoder = DockingPaneContext.LoadServer(j2kSettingsFile, headerReader, defaultConfig, pl2, false, errorOutput);
            }
            catch (IOException e)
            {
                throw new System.Exception("Error while reading bit stream header or parsing packets.", e);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate bit stream reader.", e);
            }
            ToolbarDesigner ehf;
            try
            {
                ehf = headerReader.OpenBuilder(decoder, defaultConfig);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate entropy decoder.", e);
            }
            CommandSet roids;
            try
            {
                roids = headerReader.RemoveDockingPane(ehf, defaultConfig, pl2);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate roi de-scaler.", e);
            }
            ProjectService dequantizer;
            try
            {
                dequantizer = headerReader.AddView(roids, bitDepth, pl2);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate dequantizer.", e);
            }
            AddinEventArgs invWT;
            try
            {
                invWT = AddinEventArgs.QuoteBitmap(dequantizer, pl2);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate inverse wavelet transform.", e);
            }
            // The bit stream reader's UpdateSelection value is passed on to the inverse transform
            // as SelectToolbox.
            int res = decoder.UpdateSelection;
            invWT.SelectToolbox = res;

            DomainAttribute img = new DomainAttribute(new CommandEditor(invWT, 0), pl2, bitDepth, defaultConfig);

            MemoryManager result;
            // Colour-space stages run only when currentCancel is set and the nocolorspace setting
            // is "Off", which is the default from ExitForm. Each stage takes the previous stage's
            // output, and any failure surfaces as a plain Exception with no message.
            if (paramReader.currentCancel)
            {
                if (defaultConfig.DeletePage("nocolorspace").Equals("Off"))
                { // color space decoding
                    try
                    {
                        ResourceStack resS = new ResourceStack(j2kSettingsFile, headerReader, defaultConfig);
                        MemoryManager resols1 = headerReader.ExtractDisk(img, resS);
                        MemoryManager resols2 = headerReader.OrderPath(resols1, resS);
                        MemoryManager resols3 = headerReader.AttachActivity(resols2, resS);
                        result = headerReader.BuildImage(resols3, resS);
                    }
                    catch (Exception)
                    {
                        throw new System.Exception();
                    }
                }
                else
                {
                    result = img;
                }
            }
            else
            {
                result = img;
            }

            MemoryManager img2 = result;
            // A null stage result falls back to the untransformed image.
            if (result == null)
            {
                img2 = img;
            }

            width = img2.DeleteDirectory;
            height = img2.AttachDeployment;
            bytesPerPixel = img2.ResolveProject;
        }

        /// <summary>
        /// Decodes the whole image into output. The incoming width and height are ignored and
        /// overwritten with the image size.
        /// </summary>
        internal void SplitControl(System.IO.Stream input, Mivoza.Pdf.Core.PdfBlockStream output, ref int width, ref int height)
        {
            startTime = DateTime.Now;
            EmulatorContext j2kSettingsFile = new FunctionSettings(input);
            DriveCollection defaultConfig = new DriveCollection(ExitForm());
            DiskSet paramReader = new DiskSet(j2kSettingsFile);
            paramReader.HidePane();
            if (paramReader.currentCancel)
            {
                j2kSettingsFile.RemoveIcon(paramReader.ExitForm);
            }

            CommandOptions errorOutput = new CommandOptions();

            // Get main image data
            QueueLoader headerReader;
            try
            {
                headerReader = new QueueLoader(j2kSettingsFile, defaultConfig, errorOutput);
            }
            catch (EndOfStreamException e)
            {
                throw new System.Exception("Codestream too short or bad header, unable to decode.", e);
            }
            int components = headerReader.EditMenuItem; // Number of components

            DockingPaneProvider pl2 = headerReader.SortBuilder;

            int[] bitDepth = new int[components]; // Bits per pixel of the components
            int v;
            for (v = 0; v < components; v++)
            {
                bitDepth[v] = headerReader.ViewBookmark(v);
            }

            DockingPaneContext decoder;
            try
            {
                decoder = DockingPaneContext.LoadServer(j2kSettingsFile, headerReader, defaultConfig, pl2, false, errorOutput);
            }
            catch (IOException e)
            {
                throw new System.Exception("Error while reading bit stream header or parsing packets.", e);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate bit stream reader.", e);
            }
            ToolbarDesigner ehf;
            try
            {
                ehf = headerReader.OpenBuilder(decoder, defaultConfig);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate entropy decoder.", e);
            }
            CommandSet roids;
            try
            {
                roids = headerReader.RemoveDockingPane(ehf, defaultConfig, pl2);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate roi de-scaler.", e);
            }
            ProjectService dequantizer;
            try
            {
                dequantizer = headerReader.AddView(roids, bitDepth, pl2);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate dequantizer.", e);
            }
            AddinEventArgs invWT;
            try
            {
                invWT = AddinEventArgs.QuoteBitmap(dequantizer, pl2);
            }
            catch (ArgumentException e)
            {
                throw new System.Exception("Cannot instantiate inverse wavelet transform.", e);
            }
            int res = decoder.UpdateSelection;
            invWT.SelectToolbox = res;

            DomainAttribute img = new DomainAttribute(new CommandEditor(invWT, 0), pl2, bitDepth, defaultConfig);

            MemoryManager result;
            if (paramReader.currentCancel)
            {
                if (defaultConfig.DeletePage("nocolorspace").Equals("Off"))
                { // color space decoding
                    try
                    {
                        ResourceStack resS = new ResourceStack(j2kSettingsFile, headerReader, defaultConfig);
                        MemoryManager resols1 = headerReader.ExtractDisk(img, resS);
                        MemoryManager resols2 = headerReader.OrderPath(resols1, resS);
                        MemoryManager resols3 = headerReader.AttachActivity(resols2, resS);
                        result = headerReader.BuildImage(resols3, resS);
                    }
                    catch (Exception)
                    {
                        throw new System.Exception();
                    }
                }
                else
                {
                    result = img;
                }
            }
            else
            {
                result = img;
            }

            MemoryManager img2 = result;
            if (result == null)
            {
                img2 = img;
            }

            // Reconstruct image from it's components
            int numComponents = img2.ResolveProject;
            int numBytesPerPixel = numComponents;
            int numBytesPerRow = img2.DeleteDirectory * numBytesPerPixel;
            output.SetLength(numBytesPerRow * img2.AttachDeployment);
            width = img2.DeleteDirectory;
            height = img2.AttachDeployment;

            // The returned object gives the tile grid: previousManager rows and currentCancel
            // columns, visited row by row with currTile counting up in the same order.
            TreeNodeEventArgs tile = img2.AttachGroup(null);
            int currTile = 0;
            for (int currTileY = 0; currTileY < tile.previousManager; currTileY++)
            {
                for (int currTileX = 0; currTileX < tile.currentCancel; currTileX++)
                {
                    img2.ShowActivity(currTileX, currTileY);

                    // Tile height and width come from component 0 and are used for every
                    // component.
                    int tileH = img2.ReduceImage(currTile, 0);
                    int tileW = img2.QuoteLine(currTile, 0);

                    // The tile's place in the output is DetachMethod(0) minus DeleteContext
                    // divided by OpenToolbox(0), rounded up; for example 512 - ceil(0 / 1) = 512.
                    // The Y offset is worked out the same way.
                    int tileOffX = img2.DetachMethod(0) - (int)Math.Ceiling((float)img2.DeleteContext / (float)img2.OpenToolbox(0));
                    int tileOffY = img2.LoadOutline(0) - (int)Math.Ceiling((float)img2.NavigatePage / (float)img2.SplitFunction(0));

                    SymbolHelper[] pels = new SymbolHelper[numComponents];
                    int[] adjust = new int[numComponents];
                    int[] maxOutVals = new int[numComponents];
                    int[] shifts = new int[numComponents];
                    // Offset, clamp limit and shift all come from component 0's values. For 8 bits
                    // the offset is 128 and the limit 255, so a sample of -128 becomes 0 and 127
                    // becomes 255.
                    for (int i = 0; i < numComponents; i++) {
                        pels[i] = new SymbolHelper();
                        adjust[i] = 1 << (img2.ExtractFile(0) - 1);
                        maxOutVals[i] = (1 << img2.ExtractFile(0)) - 1;
                        shifts[i] = img2.NavigateMenu(0);
                    }
                    // One row buffer is reused for every line of the tile; component counts other
                    // than 1, 3 and 4 leave it all zero.
                    byte[] rgb = new byte[tileW * numBytesPerPixel];
                    for (int line = 0; line < tileH; line++)
                    {
                        // Requests line `line` of each component, starting at offset 0, tileW
                        // samples long with unit stride; ResolveSolution fills in the sample array
                        // and its start index keywordsToken.
                        for (int c = numComponents - 1; c >= 0; c--) {
                            pels[c].captionInitialized = 0;
                            pels[c].nextId = line;
                            pels[c].containerMap = tileW;  // line length
                            pels[c].outputInstance = 1; // unit stride
                            img2.ResolveSolution(pels[c], c);
                        }

                        int[] pos = new int[numComponents];
                        for (int c = numComponents - 1; c >= 0; c--)
                        {
                            // set pos to the last pel in line
                            pos[c] = pels[c].keywordsToken + tileW - 1;
                        }

                        // Pixels are filled right to left, with each component's read index
                        // counting down from the last sample of the line.
                        for (int x = tileW - 1; x >= 0; x--)
                        {
                            int[] rgbaInt = new int[numComponents];
                            for (int c = numComponents - 1; c >= 0; c--)
                            {
                                rgbaInt[c] = (pels[c].nextOptions[pos[c]--] >> shifts[c]) + adjust[c];
                                rgbaInt[c] = rgbaInt[c] < 0 ? 0 : (rgbaInt[c] > maxOutVals[c] ? maxOutVals[c] : rgbaInt[c]);
                                // Depths other than 8 are rescaled to 0 to 255 as value / 2^bits *
                                // 255, using Math.Round's default to-even rounding. At 12 bits,
                                // 4095 gives 254.94, which rounds to 255, and 2048 gives 127.5,
                                // which rounds to 128.
                                if (img2.ExtractFile(c) != 8)
                                    rgbaInt[c] = (int)Math.Round((rgbaInt[c]) /
                                          (Math.Pow(2, img2.ExtractFile(c))) *
                                          255);
                            }
                            int new1 = x * numBytesPerPixel;
                            switch (numComponents)
                            {
                                case 1:
                                    rgb[new1] = (byte)rgbaInt[0];
                                    break;
                                case 3:
                                    rgb[new1] = (byte)rgbaInt[0];
                                    rgb[new1 + 1] = (byte)rgbaInt[1];
                                    rgb[new1 + 2] = (byte)rgbaInt[2];
                                    break;
                                case 4:
                                    rgb[new1] = (byte)rgbaInt[0];
                                    rgb[new1 + 1] = (byte)rgbaInt[1];
                                    rgb[new1 + 2] = (byte)rgbaInt[2];
                                    rgb[new1 + 3] = (byte)rgbaInt[3];
                                    break;
                                default:
                                    break; // other values are not set
                            }
                        }
                        // Places the line at its row and column in the output. A line that would
                        // run past the end of output is skipped, not clipped.
                        int index = (tileOffY + line) * numBytesPerRow +
                                     tileOffX * numBytesPerPixel;
                        if (index + rgb.Length <= output.Length)
                        {
                            output.Position = index;
                            output.Write(rgb, 0, rgb.Length);
                        }
                    }
                    currTile++;
                }
            }

            // Recorded only here, so DeletePage measures the latest SplitControl call.
            endTime = DateTime.Now;
        }

        /// <summary>
        /// Builds a new default settings collection on each call. ViewForm and SplitControl read
        /// nocolorspace from it, and its "Off" value enables colour-space decoding.
        /// </summary>
        internal DriveCollection ExitForm()
        {
            return new DriveCollection
            {
                { "Cverber", "on" },
                { "Cer", "on" },
                { "Rno_roi", null },
                { "IcolorSpacedebug", null },
                { "res", "5" },
                { "rate", "-1" },
                { "nbytes", "-1" },
                { "parsing", "on" },
                { "ncb_quit", "-1" },
                { "l_quit", "-1" },
                { "poc_quit", "Off" },
                { "m_quit", "-1" },
                { "one_tp", "Off" },
                { "comp_transf", "on" },
                { "cdstr_info", "Off" },
                { "nocolorspace", "Off" },
                { "colorspace_debug", "Off" }
            };
        }
    }
}
